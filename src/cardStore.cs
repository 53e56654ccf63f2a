/// <summary>
/// Shop card entry per arena, with weighted selection through percentage.
/// </summary>
public class cardStore : IUniqueId
{
    public string uniqueID { get; set; }

    /// <summary>
    /// id of pack contain 5 cards
    /// </summary>
    public int bundleID { get; set; }

    /// <summary>
    /// refer to which arena this card can be bought
    /// </summary>
    public int arena { get; set; }

    public string unitDataID { get; set; }

    public string name { get; set; }

    public int priceSC { get; set; }

    public int maxPurchaseAmount { get; set; }

    /// <summary>
    /// 1 visible | 0 not
    /// </summary>
    public int visible { get; set; }

    /// <summary>
    /// probability weighting percentage for a card probability spread
    /// </summary>
    public int percentage { get; set; }
}
