/*
 * Shows a player's profile card: name, ID, medals, arena, campaign progress, current hand, clan
 * and a row of stats. Initialise opens it and stores the profile and the local-player flag first,
 * because the campaign and hand helpers read those fields. Stats come from the profile's
 * achievement data collection, keyed by the tracked elements of enabled achievements in
 * GlobalAppData. Close only deactivates the object.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class PlayerProfilePopup : MonoBehaviour
{
    [SerializeField]
    Text playerNameTF;
    [SerializeField]
    Text playerIDTF;
    [SerializeField]
    Text clanNameTF;
    [SerializeField]
    Text clanRankTF;
    [SerializeField]
    Text medalsAmountTF;
    [SerializeField]
    Text arenaTF;
    [SerializeField]
    Image clanEmblemHolder;
    [SerializeField]
    Text[] statsTF;
    [SerializeField]
    Text campaignTF;
    [SerializeField]
    Text campaignProgressTF;

    [SerializeField]
    HandDisplayHandler handDisplay;
    
    private ProfileData profile;
    private bool bIsLocalPlayer;

    /// <summary>
    /// The ID shown is the device's stored playerID, so it is hidden for other players and also
    /// when the stored value is empty.
    /// </summary>
    public void Initialise(ProfileData data, ClanInfo clanInfo, bool bIsLocalPlayer = true)
    {
        gameObject.SetActive(true);
        profile = data;
        this.bIsLocalPlayer = bIsLocalPlayer;

        if (bIsLocalPlayer)
        {
            string playerID = PlayerPrefs.GetString("playerID");
            if (!string.IsNullOrEmpty(playerID))
            {
                playerIDTF.text = playerID;
            }

            playerIDTF.gameObject.SetActive(!string.IsNullOrEmpty(playerID));
        }
        else
        {
            playerIDTF.gameObject.SetActive(false);
        }

        
        playerNameTF.text = profile.username;
        medalsAmountTF.text = profile.trophies.ToString();
        arenaTF.text = profile.arenaLevel.ToString();        

        GetTotalCampaignProgress();
        // Only the hand at currentHand is passed on; for another player the hand display is built
        // from the whole profile instead.
        DisplayCurrentHand(profile.hands[profile.currentHand]);
        SetupClanInfo(clanInfo);

        // Slot i of statsTF shows the enabled achievement at i + 1, so the first enabled one is
        // skipped: with three slots and enabled elements A, B, C, D the slots show B, C and D.
        // Labels use the localization key data_ plus the element name.
        List<string> achievementList = new List<string>();
        foreach (achievementData data1 in GlobalAppData.instance.achievementDataList)
        {
            if (data1.enabled)
            {
                achievementList.Add(data1.trackedElement);
            }
        }
        // When the collection is null, the stat texts keep whatever they held before.
        if(profile.achievementDataCollection != null)
        {
            for (int i = 0; i < statsTF.Length; i++)
            {
                string key = achievementList[i + 1];
                Debug.Log(key);
                statsTF[i].text = StringUtility.GetLocalizedString("data_" + key) + ": " + profile.achievementDataCollection[key];
            }
        }
    }

    /// <summary>
    /// Collects the missions of sets 0 and 1 for every campaign, since the inner loop runs up to
    /// missionSetCount inclusive, and allows three per mission as the maximum. For example, 2
    /// campaigns with 5 missions per set give 20 missions and a maximum of 60; recorded values
    /// totalling 25 display "25 / 60".
    /// </summary>
    private void GetTotalCampaignProgress()
    {
        List<missionData> campaignMissions = new List<missionData>();      

        for (int i = 0; i < GlobalAppData.instance.globalVariableDictionary.campaignCount(); i++)
        {
            int missionSetCount = 1;

            for (int missionSetId = 0; missionSetId <= missionSetCount; missionSetId++)
            {
                GlobalAppData.instance.RequestCampaignMission(i, missionSetId).ForEach(x => campaignMissions.Add(x));
            }
        }

        int maxPossible = campaignMissions.Count * 3;
        int actual = 0;

        // Missions without an entry in campaignMissionStats add nothing, and with no stats at all
        // the result is 0 out of the maximum.
        if (profile.campaignMissionStats != null)
        {
            foreach (missionData data in campaignMissions)
            {
                if (profile.campaignMissionStats.ContainsKey(data.uniqueID))
                {
                    actual += profile.campaignMissionStats[data.uniqueID];
                }
            }
        }
        campaignTF.text = StringUtility.GetLocalizedString("profile_campaignMissions");
        campaignProgressTF.text = actual.ToString() + " / " + maxPossible.ToString();
    }

    /// <summary>
    /// Turns a ClanData into a ClanInfo so the same SetupClanInfo display logic applies.
    /// </summary>
    void ClanDataCallback(ClanData data)
    {
        ClanInfo info = new ClanInfo();
        info.ClanName = data.clanName;
        info.ClanEmblemId = data.emblemID;
        SetupClanInfo(info);
    }

    void SetupClanInfo(ClanInfo info)
    {
        // No clan info or an empty name shows a fixed NO CLAN caption with badge 0; otherwise
        // ClanEmblemId indexes ClanBadges directly.
        if(info == null || string.IsNullOrEmpty(info.ClanName))
        {
            clanNameTF.text = "NO CLAN";
            clanEmblemHolder.sprite = GlobalAppData.instance.ClanBadges[0];
        }
        else
        {
            clanNameTF.text = info.ClanName;
            clanEmblemHolder.sprite = GlobalAppData.instance.ClanBadges[info.ClanEmblemId];
        }
    }

    void DisplayCurrentHand(HandData hand)
    {
        if(handDisplay != null)
        {
            if(bIsLocalPlayer)
                handDisplay.Initialise(hand, null, null, null, null);
            else
                handDisplay.InitialiseForOtherPlayer(profile);
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
