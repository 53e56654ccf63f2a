/*
 * Records a lucky box's unlock state and works out the cost of skipping the remaining wait.
 */
using System;
using System.Linq;

public class LuckyBoxUnlockInfo
{
    public string luckyBoxID;
    public string unlockTimeRaw;
    public bool bUnlockStarted = false;
    public int arenaCollectedIn = 0;

    public DateTime GetUnlockTime()
    {
        // Throws if unlockTimeRaw is null or cannot be parsed as a date.
        return DateTime.Parse(unlockTimeRaw);
    }

    public int GetRushCost()
    {
        int[] unlocktimes = GlobalAppData.instance.globalVariableDictionary.GetUnlockSkipTimes().ToArray();
        int[] unlockCosts = GlobalAppData.instance.globalVariableDictionary.GetUnlockSkipCosts().ToArray();
        // The seconds left until unlock, checked against the paired time and cost tables, pick the
        // backend's price.
        int unlockTimeInSeconds = TimeHelper.GetSecondsUntilTargetTime(GetUnlockTime());

        return BackendManager.Instance.GetSkipHCCosts(unlockTimeInSeconds, unlocktimes, unlockCosts);
    }
}
