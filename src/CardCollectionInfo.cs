/// <summary>
/// Holds the level and owned count for one card identified by uniqueID. CreateWithValues builds an
/// instance and sets all three properties in one call.
/// </summary>
public class CardCollectionInfo : IItemInfo{
	
	public string uniqueID { get; set; }
	public int level { get; set; }
	public int owned { get; set; }

    public static CardCollectionInfo CreateWithValues(string id, int level, int amount)
    {
        CardCollectionInfo cardCollectionInfo = new CardCollectionInfo();
        cardCollectionInfo.uniqueID = id;
        cardCollectionInfo.level = level;
        cardCollectionInfo.owned = amount;
        return cardCollectionInfo;
    }
}
