/// <summary>
/// Costs and XP reward for one upgrade level.
/// </summary>
public class UpgradeCostData
{
    /// <summary>
    /// card cost for the current level
    /// </summary>
    public int cardCost;

    /// <summary>
    /// soft currency cost for the current level
    /// </summary>
    public int scCost;

    /// <summary>
    /// hard currency cost for the current level
    /// </summary>
    public int hcCost;

    /// <summary>
    /// xp that you will get after reaching the current level
    /// </summary>
    public int xpReward;
}
