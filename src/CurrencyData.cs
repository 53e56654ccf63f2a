using System;

/// <summary>
/// Client-side currency snapshot; the same values appear in CurrencyBalance, where the trophy field
/// is named medals.
/// </summary>
[Serializable]
public class CurrencyData
{
    /// <summary>
    /// soft currency
    /// </summary>
    public int sc
    {
        get;
        set;
    }

    /// <summary>
    /// hard currency
    /// </summary>
    public int hc
    {
        get;
        set;
    }

    /// <summary>
    /// experience points
    /// </summary>
    public int xp
    {
        get;
        set;
    }

    /// <summary>
    /// trophies for ranking
    /// </summary>
    public int trophies
    {
        get;
        set;
    }
}
