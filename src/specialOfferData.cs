using System;

/// <summary>
/// A time-limited store offer of type "card": amount of card id for priceHC, or else priceSC.
/// The dates are server time strings.
/// </summary>
public class specialOfferData : IUniqueId
{
    public string uniqueID { get; set; }

    public string id { get; set; }

    public string type { get; set; }

    public int amount { get; set; }

    public int priceHC { get; set; }

    public int priceSC { get; set; }

    public int minArena { get; set; }

    public string startDate { get; set; }

    public string endDate { get; set; }

    public DateTime getStartDate()
    {
        return TimeHelper.ParseStringToTime(startDate, true);
    }

    public DateTime getEndDate()
    {
        return TimeHelper.ParseStringToTime(endDate, true);
    }
}
