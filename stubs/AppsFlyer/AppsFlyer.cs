// Stand-in for the attribution SDK: records and prints the events tracked.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Attribution events.</summary>
public static class AppsFlyer
{
    /// <summary>Events tracked, e.g. "af_d1 af_d1=1".</summary>
    public static readonly List<string> Events = new List<string>();

    static AppsFlyer()
    {
        Host.resetHooks += Events.Clear;
    }

    public static void trackRichEvent(string name, Dictionary<string, string> values)
    {
        string text = name + " " + string.Join(",", values.Select(p => p.Key + "=" + p.Value));
        Events.Add(text);
        Debug.Log("Attribution: " + text);
    }
}
