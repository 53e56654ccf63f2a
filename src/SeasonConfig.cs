using System;
using UnityEngine;

/// <summary>
/// Season schedule; the start is given as day, hour and minute, and the length in hours.
/// </summary>
[Serializable]
public class SeasonConfig : IUniqueId
{
    public string uniqueID { get; set; }

    public int startDay { get; set; }

    public int startHour { get; set; }

    public int startMin { get; set; }

    public int durationHour { get; set; }

    /// <summary>
    /// reset trophies when they too high
    /// </summary>
    public int trophyResetLimit { get; set; }

    /// <summary>
    /// give out rewards at the end based on rank
    /// </summary>
    public string rewards { get; set; }
}
