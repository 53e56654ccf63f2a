/// <summary>
/// A reward: type "sc", "hc", "xp", "card", "lb" (lucky box) or "plb", the item and its amount.
/// </summary>
public class rewardData : IUniqueId
{
    public string uniqueID { get; set; }

    public string type { get; set; }

    public string itemID { get; set; }

    public int amount { get; set; }

    /// <summary>
    /// The item id gets the player's arena level appended.
    /// </summary>
    public bool useArenaLevel { get; set; }
}
