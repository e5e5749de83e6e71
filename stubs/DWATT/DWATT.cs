// Stand-in for the publisher's analytics SDK: DWATTHelper records and prints the events logged, DWATTLight prints them.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Game events and stage events.</summary>
public static class DWATTHelper
{
    /// <summary>Events logged, e.g. "UNDER_100_COINS 3", "startStage 001", "endStage True 2".</summary>
    public static readonly List<string> Events = new List<string>();

    static DWATTHelper()
    {
        Host.resetHooks += Events.Clear;
    }

    /// <summary>The data set's suffix, e.g. ".A".</summary>
    public static string Prefix { get; set; }

    public static void logEvent(string name, object value) => Record(Events, name + " " + value);

    public static void startStageEvent(string stage) => Record(Events, "startStage " + stage);

    public static void endStageEvent(bool clear, int stars) => Record(Events, "endStage " + clear + " " + stars);

    internal static void Record(List<string> list, string text)
    {
        list.Add(text);
        Debug.Log("Analytics: " + text);
    }
}

/// <summary>Light-weight timing events.</summary>
public static class DWATTLight
{
    public static void logEvent(string name, string value, string kind) => Debug.Log("Analytics: " + name + " " + value + " " + kind);
}
