/*
 * Fills a challenge detail panel for a selected event. Initialise stores the current challenge and
 * selected event, sets the join and fight buttons, then either hands the event to an embedded
 * ChallengeButtonHandler when it is the running one, or shows the minimum and maximum prize
 * crates. Join is offered only while the player has no current challenge, and is hidden again for
 * events whose start time is still ahead.
 */
using Doozy.Engine.UI;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeDetailRootHandler : MonoBehaviour
{
    [SerializeField]
    private ChallengeButtonHandler eventInfoRoot;
    [SerializeField]
    private Button joinButton;
    [SerializeField]
    private Text joinCostTF;
    [SerializeField]
    private Button fightButton;
    [SerializeField]
    private GameObject prizesRoot;
    [SerializeField]
    private CrateContentInfoHandler minimumPrizeDisplay;
    [SerializeField]
    private CrateContentInfoHandler maximumPrizeDisplay;

    private CurrentChallengeEvent currentChallenge;
    private ChallengeEventData selectedEvent;

    /// <summary>
    /// bIsCurrent comes from the caller and decides both the fight button and which panel is shown.
    /// </summary>
    public void Initialise(CurrentChallengeEvent currentChallenge, ChallengeEventData selectedEvent, bool bIsCurrent)
    {
        this.currentChallenge = currentChallenge;
        this.selectedEvent = selectedEvent;
        UpdateButtonStates(bIsCurrent);

        if (bIsCurrent)
        {
            eventInfoRoot.gameObject.SetActive(true);
            // A null click callback makes the embedded button's OnClick do nothing.
            eventInfoRoot.Initialise(selectedEvent, null);
            prizesRoot.SetActive(false);
        }
        else
        {
            eventInfoRoot.gameObject.SetActive(false);
            prizesRoot.SetActive(true);
            DisplayPrizeInfo();
        }

        // Runs after UpdateButtonStates and additionally hides the join button for events
        // that have not started yet.
        joinButton.gameObject.SetActive(joinButton.gameObject.activeSelf && !TimeHelper.TimeIsInFuture(TimeHelper.ParseStringToTime(selectedEvent.startDate, false)));
    }

    private void UpdateButtonStates(bool bIsCurrent)
    {
        if (currentChallenge == null)
        {
            joinButton.gameObject.SetActive(true);
            Debug.Log("Turn on");
            // Cost text is only set while the join button is shown, i.e. when the player has no
            // current challenge.
            if (BackendManager.Instance.IsFree(selectedEvent))
                joinCostTF.text = StringUtility.GetLocalizedString("free");
            else
                joinCostTF.text = selectedEvent.entryCostHC.ToString();
        }
        else
        {
            joinButton.gameObject.SetActive(false);
            Debug.Log("Turn off");
        }
        // Fight is independent of join and is shown only for the current event.
        fightButton.gameObject.SetActive(bIsCurrent);
    }

    /// <summary>
    /// The minimum prize is the first entry of rewardList and the maximum the last, e.g. indices 0
    /// and 4 for five rewards. Only rewards of type "lb" get crate contents; any other type passes
    /// an empty StoreCrateData to its display.
    /// </summary>
    private void DisplayPrizeInfo()
    {
        rewardData currentRewardData = GlobalAppData.instance.rewardDictionary[selectedEvent.rewardList[0]];
        StoreCrateData currentStoreCrateData = new StoreCrateData();
        if (currentRewardData.type == "lb")
        {
            currentStoreCrateData = BackendManager.Instance.getCrateInfo(currentRewardData.itemID, GlobalAppData.instance.getArenaLevel());
        }
        minimumPrizeDisplay.Initialise(currentStoreCrateData);

        int maxReward = selectedEvent.rewardList.Length;
        rewardData maxRewardData = GlobalAppData.instance.rewardDictionary[selectedEvent.rewardList[maxReward - 1]];
        StoreCrateData maxStoreCrateData = new StoreCrateData();
        if (maxRewardData.type == "lb")
        {
            maxStoreCrateData = BackendManager.Instance.getCrateInfo(maxRewardData.itemID, GlobalAppData.instance.getArenaLevel());
        }
        maximumPrizeDisplay.Initialise(maxStoreCrateData);
    }   
}
