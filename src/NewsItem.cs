using System;
using System.Collections.Generic;
using Assets._IngameResources.Scripts.data_wrapper;
using UnityEngine;

/// <summary>
/// News message that renders its age as a localized relative time.
/// </summary>
public class NewsItem : ITitledMessage
{
    public string header { get; set; }

    public string body { get; set; }

    public string registerTime { get; set; }

    public string type { get; set; }

    public NewsItemType newsType { get; set; }

    public string GetTitle()
    {
        return header;
    }

    public string GetMessageContent()
    {
        return body;
    }

    /// <summary>
    /// Returns null when registerTime is null. DateTime.Parse throws on malformed text.
    /// </summary>
    public string GetTime()
    {
        // empty time
        if (registerTime == null)
        {
            return null;
        }

        DateTime messageRegisterTime = DateTime.Parse(this.registerTime);

        DateTime currenttime = GlobalAppData.instance.GetCorrectedLocalTime();

        // Subtracts from the corrected local time, so registerTime is expected in that same time
        // base.
        TimeSpan differenceTime = currenttime.Subtract(messageRegisterTime);

        string endString = string.Empty;

        // Only the largest unit is shown; for example 1 day 5 hours becomes "1 day ago".
        if (differenceTime.Days > 0)
        {
            endString = string.Format(StringUtility.GetLocalizedString("daysAgo"), differenceTime.Days);
        }
        else if (differenceTime.Hours > 0)
        {
            endString = string.Format(StringUtility.GetLocalizedString("hoursAgo"), differenceTime.Hours);
        }
        else if (differenceTime.Minutes > 0)
        {
            endString = string.Format(StringUtility.GetLocalizedString("minutesAgo"), differenceTime.Minutes);
        }
        else
        {
            // This branch also catches negative spans, which happen when registerTime is in the
            // future.
            endString = StringUtility.GetLocalizedString("fewSecondsAgo");
        }

        return endString;
    }
}

/// <summary>
/// Card-gift request shown in the news feed.
/// </summary>
public class NewsItemGiftItem : NewsItem
{
    // ------------------ gift item properties ---------------------

    /// <summary>
    /// unique id of the card
    /// </summary>
    public string itemID;

    /// <summary>
    /// user id of the owner of the card collection
    /// </summary>
    public string ownerID;

    /// <summary>
    /// username of the informal owner of the card collection
    /// </summary>
    public string ownerName;

    /// <summary>
    /// maximum amount of cards requested
    /// </summary>
    public int maxAmount;

    /// <summary>
    /// current amount of cards received
    /// </summary>
    public int currentAmount;

    /// <summary>
    /// gift request is valid until this time after that it might get removed
    /// </summary>
    public string giftTimer { get; set; }

    /// <summary>
    /// users that already gifted to this owner
    /// </summary>
    public List<string> senders { get; set; }

    public DateTime GetExpireTime()
    {
        // DateTime.Parse throws if giftTimer is null or malformed.
        DateTime expireTime = DateTime.Parse(giftTimer);

        return expireTime;
    }

    /// <summary>
    /// Returns false once this player has already donated up to the arena's limit for the card's
    /// rarity.
    /// </summary>
    public bool IsGiftable()
    {
        // When senders is null, giftable is always true.
        if (senders != null)
        {
            var app = GlobalAppData.instance;
            var myID = app.playerProfile.userID;

            // Counts this player's own donations; duplicate entries each count.
            var isGift = senders.FindAll(x => x == myID);

            var isRare = false;
            int possibleDonations = 0;

            var data = DictionaryExtensions.GetValueOrNull(app.unitsDictionary, this.itemID);

            if (data != null)
            {
                // Only rarity 1 uses the rare limit; every other rarity uses the common limit.
                isRare = data.rarity == 1;

                arenaData currData = DictionaryExtensions.GetValueOrNull(app.arenaDataDictionary, app.getArenaLevel());

                if (currData != null)
                {
                    possibleDonations = isRare ? currData.donateAmountRare : currData.donateAmountCommon;
                }
            }

            // If the unit or arena data is missing, possibleDonations stays 0, so any non-null
            // senders list makes the request not giftable.
            if(isGift.Count >= possibleDonations)
            {
                return false;
            }

        }

        return true;
    }
}
