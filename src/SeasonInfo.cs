using UnityEngine;

/// <summary>
/// Season state from the server; nextTriggeringTime is text and has to be parsed by the caller.
/// </summary>
public class SeasonInfo
{
    /// <summary>
    /// date in string format
    /// </summary>
    public string nextTriggeringTime
    {
        get;
        set;
    }

    public bool isRunning
    {
        get;
        set;
    }
}
