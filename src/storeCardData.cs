using System;
using UnityEngine;  // asset data

/// <summary>
/// Card offer in the shop; its cost rises with each purchase up to maxPurchaseAmount.
/// </summary>
[Serializable]
public class StoreCardData : StoreItemData
{
    /// <summary>
    /// context: card instance number which defines its amount in the pack
    /// </summary>
    public int number;   // card instance count

    /// <summary>
    /// calculates individual purchase cost for one card
    /// </summary>
    public SecuredInt currentCost;

    /// <summary>
    /// amount of cards that were bought
    /// </summary>
    public int cardsBoughtAmount;

    /// <summary>
    /// context: number minus cardsBoughtAmount
    /// </summary>
    public int remainingCards;

    /// <summary>
    /// max amount of purchases with increasing cost
    /// </summary>
    public int maxPurchaseAmount;

    /// <summary>
    /// cost for unbought cards
    /// </summary>
    public SecuredInt costForRemainingCards;

    public int amount;

    public string offerID;
}
