/// <summary>
/// Base of StoreCardData and StoreCrateData: an id, a cost and the CurrencyType that cost is paid
/// in.
/// </summary>
public class StoreItemData
{
    public string id;

    public int cost;

    public CurrencyType currencyCode;
}
