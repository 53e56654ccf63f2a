/// <summary>
/// A lucky box and its loot; type is a boxTypeData type.
/// </summary>
public class luckyBoxData : IUniqueId
{
    public string uniqueID { get; set; }

    public string name { get; set; }

    public int type { get; set; }

    public int scLootMin { get; set; }

    public int scLootMax { get; set; }

    public int cardLootAmount { get; set; }

    public int guaranteedRareCards { get; set; }

    public int guaranteedEpicCards { get; set; }

    public int guaranteedLegendaryCards { get; set; }

    /// <summary>
    /// in seconds
    /// </summary>
    public int unlockTime { get; set; }
}
