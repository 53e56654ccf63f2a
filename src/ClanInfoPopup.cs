/*
 * Fills a clan detail popup from a ClanData, chooses which of the join, edit and leave buttons to
 * show for the local player, and asks the global app data for the clan's leaderboard. The
 * leaderboard arrives later in DisplayLadder and replaces the list rows. Callers pass in what
 * happens on join or after editing; OnButtonPress routes button commands to those callbacks or to
 * the edit popup, and closing just deactivates the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class ClanInfoPopup : MonoBehaviour, IClosablePopup
{
    [SerializeField]
    private Text clanNameTF;

    [SerializeField]
    private Text clanDescriptionTF;

    [SerializeField]
    private Text clanRankTF;

    [SerializeField]
    private Text clanTrophiesTF;

    [SerializeField]
    private Text clanTrophiesNeededTF;

    [SerializeField]
    private Text membersCountTF;

    [SerializeField]
    private Image clanEmblem;

    [SerializeField]
    private Text clanTypeTF;

    [SerializeField]
    private Button joinButton;

    [SerializeField]
    private Button editButton;

    [SerializeField]
    private Button leaveButton;

    [SerializeField]
    private Transform scrollerContent;

    [SerializeField]
    private GameObject ladderLoadingDisplay;

    [SerializeField]
    private LeaderboardDisplayHandler ladderEntryPrefab;

    [SerializeField]
    private ClanCreatePopup clanPreferencesPopup;

    private ClanData data;
    private Action<string> joinFunction;
    private Action<bool> editClanCallback;

    /// <summary>
    /// Only this overload sets editClanCallback; the other overload leaves any earlier value in
    /// place, so a popup first opened from the header keeps its edit callback on later opens.
    /// </summary>
    public void Initialise(ClanData data, Action<bool> editClanCallback)
    {
        this.editClanCallback = editClanCallback;
        this.Initialise(data);
    }

    public void Initialise(ClanData data, bool bCanJoin = false, Action<string> JoinFunction = null)
    {
        this.data = data;
        this.joinFunction = JoinFunction;

        // The loading display stays up until DisplayLadder runs for the leaderboard request made
        // at the end of this method.
        ladderLoadingDisplay.SetActive(true);

        clanNameTF.text                 = data.clanName;
        clanDescriptionTF.text          = data.clanDescription;
        clanRankTF.text                 = data.rank.ToString();
        clanTrophiesTF.text             = data.trophies.ToString();
        clanTrophiesNeededTF.text       = data.minTrophies.ToString();
        clanEmblem.sprite               = GlobalAppData.instance.ClanBadges[data.emblemID];
        membersCountTF.text             = data.playerCount.ToString() + " / 100";
        clanTypeTF.text                 = (data.isPrivate) ? StringUtility.GetLocalizedString("clan_private") : StringUtility.GetLocalizedString("clan_open");

        // Buttons are offered only when the player has no clan or is viewing their own; for
        // another clan while already a member, all three stay hidden. Example: from the header
        // bCanJoin is false, so leave shows and join hides; from a clan list row it is true, so
        // join shows and leave hides.
        if (string.IsNullOrEmpty(GlobalAppData.instance.playerProfile.clanID) || data.clanID == GlobalAppData.instance.playerProfile.clanID)
        {
            this.joinButton.gameObject.SetActive(bCanJoin);
            this.editButton.gameObject.SetActive(GlobalAppData.instance.playerProfile.userID == data.ownerID);
            this.leaveButton.gameObject.SetActive(!bCanJoin);
        }
        else
        {
            this.joinButton.gameObject.SetActive(false);
            this.editButton.gameObject.SetActive(false);
            this.leaveButton.gameObject.SetActive(false);
        }

        this.gameObject.SetActive(true);

        //Request Ladder
        GlobalAppData.instance.RequestClanLeaderboard(DisplayLadder, data.clanID);

    }

    private void DisplayLadder(List<LadderEntry> leaderboard)
    {
        // Existing rows are removed first; Destroy takes effect at frame end, so the child count
        // read here stays valid during the loop.
        int leaderboardChildren = scrollerContent.childCount;

        if (leaderboardChildren > 0)
        {
            for (int i = leaderboardChildren - 1; i >= 0; i--)
            {
                GameObject.Destroy(scrollerContent.GetChild(i).gameObject);
            }
        }

        if (leaderboard != null)
        {
            // Entries are sorted by LadderEntry's own ordering, then numbered from 1 in that
            // order, so three entries get positions 1, 2 and 3.
            leaderboard.Sort();
            int rankCount = 1;
            foreach (LadderEntry entry in leaderboard)
            {
                LadderEntry tempEntry = entry;
                tempEntry.position = rankCount;
                rankCount++;
                LeaderboardDisplayHandler ladderEntryInstance = GameObject.Instantiate(this.ladderEntryPrefab);
                ladderEntryInstance.Initialise(tempEntry, this);
                ladderEntryInstance.gameObject.transform.position = Vector3.zero;
                // SetParent keeps world scale, so the local scale is reset afterwards to make the
                // row match the content's scale.
                ladderEntryInstance.gameObject.transform.SetParent(scrollerContent);
                ladderEntryInstance.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
        ladderLoadingDisplay.SetActive(false);
    }

    public void OnButtonPress(string cmd)
    {
        switch(cmd)
        {
            case "close":
            {
                ClosePopup();
                break;
            }
            case "join":
            {
                // Without a join function the press is ignored and the popup stays open.
                if(this.joinFunction != null)
                {
                    this.joinFunction(this.data.clanID);
                    this.gameObject.SetActive(false);
                }
                break;
            }

            case "edit":
            {
                this.clanPreferencesPopup.gameObject.SetActive(true);
                this.clanPreferencesPopup.InitialiseForEdit(this.data, this.editClanCallback);
                // The edit popup is opened and filled before this one closes itself through the
                // close command.
                OnButtonPress("close");
                break;
            }
        }
    }

    public void ClosePopup()
    {
        this.gameObject.SetActive(false);
    }
}
