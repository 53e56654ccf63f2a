using UnityEngine;
using System;

/// <summary>
/// Crate offer with a soft-currency range and minimum rarity counts.
/// </summary>
[Serializable]
public class StoreCrateData : StoreItemData
{
    public string name;

    public string iconId;

    public int scMin;

    /// <summary>
    /// set scMin == scMax for fixed price
    /// </summary>
    public int scMax;

    /// <summary>
    /// count of cards in crate controls how much cards will be allocated via Math.Floor(cardCount / x)
    /// </summary>
    public int cardCount;

    /// <summary>
    /// minimum count of rare dragons includes the specialCard count
    /// </summary>
    public int minRareCount;

    /// <summary>
    /// minimum count of epic dragons includes the specialCard count
    /// </summary>
    public int minEpicCount;

    /// <summary>
    /// minimum count of legendary dragons includes the specialCard count
    /// </summary>
    public int minLegendaryCount;
}
