using System.Collections.Generic;

/// <summary>
/// Daily store purchase status; Current is a shared static that any code may replace.
/// </summary>
public class StoreStatus
{
    public static StoreStatus Current { get; set; }

    /// <summary>
    /// dd:mm:yyyy date for which the purchase status is gathered
    /// </summary>
    public string date { get; set; }

    /// <summary>
    /// Purchase counts keyed by card id, valid for the day in date.
    /// </summary>
    public Dictionary<string, int> cardPurchases { get; set; }
}
