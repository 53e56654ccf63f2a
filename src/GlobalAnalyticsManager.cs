using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Analytics for the new user flow and arena changes. No analytics service is connected: each
/// event is written to the log and kept in RecordedEvents.
/// </summary>
public static class GlobalAnalyticsManager
{
    public static readonly List<string> RecordedEvents = new List<string>();

    private static void RecordEvent(string line)
    {
        RecordedEvents.Add(line);
        Debug.Log("[Analytics] " + line);
    }

    /// <summary>
    /// One step of the menu new user flow, e.g. (8, 1) when the player name was entered.
    /// </summary>
    public static void PostMenuNewUserFlow(int step, int subStep)
    {
        RecordEvent("menuNewUserFlow(" + step + ", " + subStep + ")");
    }

    /// <summary>
    /// Attached to GlobalAppData.OnNewArena.
    /// </summary>
    public static void OnNewArena(int arena, bool rankedUp)
    {
        RecordEvent("newArena(" + arena + ", " + rankedUp + ")");
    }
}
