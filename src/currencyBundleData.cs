/// <summary>
/// Real-money currency bundle. The localized fields are filled only on the client, from the store
/// catalogue.
/// </summary>
public class currencyBundleData : IUniqueId
{
    public string uniqueID { get; set; }

    /// <summary>
    /// same as onlineStoreAssetId
    /// </summary>
    public string bundleID { get; set; }

    /// <summary>
    /// display name
    /// </summary>
    public string name { get; set; }

    /// <summary>
    /// same as product catalog key
    /// </summary>
    public string currencyPackID { get; set; }

    /// <summary>
    /// same as product catalog key but optimized for ios
    /// </summary>
    public string iosbundleID { get; set; }

    /// <summary>
    /// sprite data in ingame catalog
    /// </summary>
    public string iconID { get; set; }

    /// <summary>
    /// position in shop for displaying first and second value
    /// </summary>
    public int positionIndex { get; set; }

    /// <summary>
    /// e.g. "standard", "buyer" 
    /// </summary>
    public string userSegment { get; set; }

    public string packagePrice { get; set; }
    public int cashBase { get; set; }
    public string StoreItemID { get; set; }

    /// <summary>
    /// replace bundle shown to a platform
    /// </summary>
    public string switchItemID { get; set; }

    /// <summary>
    /// no ';' here list of <see cref="currencyBundleRewardData"/> ids which concludes the contents of the bundle
    /// </summary>
    public string rewardIDs { get; set; }

    public string GetBundleID()
    {
        return bundleID;
    }

    #region available on client only data

    #region INFO_VALUES

    public string localizedTitle { get; set; }

    public string localizedDescription { get; set; }

    /// <summary>
    /// decimal keeps the store price exact.
    /// </summary>
    public decimal localizedPrice { get; set; }

    public string localizedPriceString { get; set; }

    /// <summary>
    /// The ISO 4217 currency code for the product's price and currency. ("USD")
    /// </summary>
    public string isoCurrencyCode { get; set; }

    #endregion
    #endregion available on client
}
