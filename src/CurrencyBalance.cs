/// <summary>
/// Server-side currency balance; medals holds the same value as trophies in CurrencyData.
/// </summary>
public class CurrencyBalance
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
    public int medals
    {
        get;
        set;
    }
}
