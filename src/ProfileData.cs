/*
 * Holds the player's profile as settable properties, filled in from backend responses. Most
 * properties are plain storage. hardCurrency is the exception: setting it to a value below the
 * current one records hasSpentHC as 1 with the player data collector before the new value is
 * stored. The helpers look up a card in the shared profile's collection and turn the stored clan
 * gift request string into a DateTime.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Class to store user specific data. 
/// When backend calls receive profile data, it is stored inside this class
/// </summary>
public class ProfileData 
{
	public int version { get; set; }

    public string gameID { get; set; }
    
    public string userID { get; set; }
	public string shortID { get; set;}

    public string username { get; set; }
    public int xp { get; set; }
    public int trophies { get; set; }

    public SecuredInt softCurrency { get; set; }

    /// <summary>
    /// Backing field for hardCurrency, so that its setter can compare the new value with the old
    /// one.
    /// </summary>
    private SecuredInt _hardCurrencyInternal;
    public SecuredInt hardCurrency { 
        get {
            return this._hardCurrencyInternal;
        }
        set {

            // player has spend hardcurrency
            if ((int)value < (int)this.hardCurrency)
            {
                PlayerDataCollectorHandler.Instance.SetValueForElement("hasSpentHC", 1);
            }

            this._hardCurrencyInternal = value;
        }
    }

    public int arenaLevel { get; set; }

    public int firstTimeBuyerToken { get; set; }
    public bool hasBoughtFirstTimeBuyerPackage { get; set; }

    public Dictionary<string, int>   achievementDataCollection  { get; set; }
    public Dictionary<string, int>   collectedAchievementSteps   { get; set; }

    public Dictionary<string, int> playerDataCollection { get; set; }

	public int currentHand { get; set; }
	public List<HandData> hands { get; set; }

    public Dictionary<string, CardCollectionInfo> cardCollection {get; set; }

    public string NewCommanderId { get; set; }
    public List<string> CommanderCollection { get; set; }

    public string clanID { get; set; }

    public bool isSocialAccount { get; set; }

    public bool isFacebookConnected { get; set; }

    public Dictionary<string, int> campaignMissionStats { get; set; }

    public string lastClanGiftRequestTime { get; set; }

    public string banUntil { get; set; }

    public bool bFreeChallengeToken { get; set; }


    public List<LuckyBoxUnlockInfo> luckyBoxInventory { get; set; }

    /// <summary>
    /// Checks the GlobalAppData profile rather than this instance. When the id is missing it throws
    /// instead of returning false, so it only ever returns true.
    /// </summary>
    public bool TestIfCardWithIdIsInCardCollection(string uniqueID)
    {
        if (!GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(uniqueID))
        {
            throw new Exception("UnitData: Card with id '" + uniqueID + "' not in player card collection!");

        }
        return true;
    }

    public DateTime GetLastClanGiftRequestDateTime()
    {
        // With no recorded request, the result is DateTime.MinValue, which is earlier than any
        // parsed time.
        DateTime lastReqeust = DateTime.MinValue;
        if (lastClanGiftRequestTime != null)
        {
            // Throws if the stored string cannot be parsed as a date.
            lastReqeust = DateTime.Parse(lastClanGiftRequestTime);
        }

        return lastReqeust;
    }

}
