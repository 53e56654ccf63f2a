using System;

/// <summary>
/// holds information about an upgrade which is will be done or is in progress
/// </summary>
public class CardUpgradeInfo
{
    /// <summary>
    /// time at which the upgrade on this card is finished
    /// </summary>
    public string UpgradeFinishTime { get; set; }

    public int OldLevel { get; set; }

    public int NewLevel { get; set; }

    public string UnitId { get; set; }

    /// <summary>
    /// Returns 0 once the finish time has passed, and otherwise the seconds remaining.
    /// </summary>
    public int GetSecondsUntilFinished()
    {
        int timeUntilUpgFinished = 0;

        DateTime upgFinishTime = TimeHelper.ParseStringToTime(UpgradeFinishTime, false);

        // The name means the opposite of what it holds: true means the finish time is still in the
        // future.
        bool upgradeIsFinished = TimeHelper.TimeIsInFuture(upgFinishTime);

        if (upgradeIsFinished)
        {
            timeUntilUpgFinished = TimeHelper.GetSecondsUntilTargetTime(UpgradeFinishTime);
        }

        return timeUntilUpgFinished;
    }
}
