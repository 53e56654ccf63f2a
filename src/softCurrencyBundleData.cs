/// <summary>
/// Soft currency sold for hard currency.
/// </summary>
public class softCurrencyBundleData : IUniqueId
{
    public string uniqueID { get; set; }

    public string name { get; set; }

    public int priceHC { get; set; }

    public int amount { get; set; }
}
