namespace Warzone.System
{
    /// <summary>
    /// Which clock a Stopwatch counts: Time.deltaTime or Time.unscaledDeltaTime.
    /// </summary>
    public enum StopWatchUpdateType
    {
        ScaledTime,
        UnscaledTime
    }
}
