// Stand-in for the device's local-notification plug-in: records and prints what is scheduled.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Scheduled local notifications.</summary>
public static class Alarm
{
    /// <summary>Calls made, e.g. "Register ALARM_daily" and "AllUnregister".</summary>
    public static readonly List<string> Events = new List<string>();

    /// <summary>Keys of the notifications scheduled now.</summary>
    public static readonly List<string> Pending = new List<string>();

    static Alarm()
    {
        Host.resetHooks += () =>
        {
            Events.Clear();
            Pending.Clear();
        };
    }

    public static void Register(string key, string title, string description, DateTime time, bool sound)
    {
        Pending.Add(key);
        Events.Add("Register " + key);
        Debug.Log("Alarm: " + key + " at " + time.ToString("yyyy-MM-dd HH:mm") + ": " + title + " - " + description);
    }

    public static void AllUnregister()
    {
        Pending.Clear();
        Events.Add("AllUnregister");
        Debug.Log("Alarm: all cleared");
    }
}
