/*
 * Drives one challenge entry button. An Initialise overload fetches the player's current challenge
 * from the backend's challenge manager and, in its callback, stores it together with the event
 * data to show, then calls UpdateButton. UpdateButton first works out whether the shown event is
 * the one in progress, then refreshes the in-progress panel (name, wins, lives, rewards, timer),
 * the level lock overlay and the entry price. These refresh methods share currentChallenge,
 * challengeData and bIsCurrentChallenge, so nothing is shown until the fetch callback has run.
 * OnClick forwards the shown event's ID to the stored callback unless the button is locked.
 */
using Doozy.Engine.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeButtonHandler: MonoBehaviour
{
    // In Progress Display
    [SerializeField]
    private GameObject challengeInProgressRoot;
    [SerializeField]
    private Text challengeNameTF;
    [SerializeField]
    private Text winCounterTF;
    [SerializeField]
    private SpriteFillAnimationHandler SpriteFillHandler;
    [SerializeField]
    private Image winCounterRadial;
    [SerializeField]
    private GameObject livesDisplayRoot;
    [SerializeField]
    private Image[] livesDisplay;

    // Locked Display
    [SerializeField]
    private GameObject LockedDisplay;
    [SerializeField]
    private Text lockedTF;

    // Prizes display
    [SerializeField]
    private Text currentSCRewardAmountTF;
    [SerializeField]
    private Text currentCardRewardAmountTF;
    [SerializeField]
    private Text nextSCRewardAmountTF;
    [SerializeField]
    private Text nextCardRewardAmountTF;

    // Price display
    [SerializeField]
    private GameObject priceDisplay;
    [SerializeField]
    private Text priceTF;

    // Timer Display
    [SerializeField]
    private Text timerTF;

    // Progress bar
    [SerializeField]
    private ChallengeProgressBarHandler progressBar;

    /// <summary>
    /// Set by UpdateLockedDisplay and read by OnClick; it stays false when LockedDisplay is not
    /// assigned, so such a button is never blocked.
    /// </summary>
    private bool bLocked;
    private CurrentChallengeEvent currentChallenge;
    private ChallengeEventData challengeData;
    private Action<string> onClickFunc;
    private bool bIsCurrentChallenge;

    /// <summary>
    /// Shows whichever challenge the player is in now: the event data is looked up from the current
    /// challenge's event ID, so with no current challenge both fields end up null.
    /// </summary>
    public void Initialise(Action<string> onClick)
    {
        onClickFunc = onClick;

        BackendManager.Instance.MyChallengeManager.GetCurrentChallenge(true, (CurrentChallengeEvent challenge) =>
        {
            currentChallenge = challenge;
            // If the event id is unknown, challengeData becomes null, and UpdateButton then
            // skips the parts that need it.
            challengeData = currentChallenge == null ? null : GlobalAppData.instance.challengeEventDataDictionary.GetValueOrNull(currentChallenge.challengeEventID);

            UpdateButton(false);
        });
    }

    /// <summary>
    /// Shows a given event; the current challenge is still fetched so the button can tell whether
    /// this event is the one being played. eventData is only stored once the callback runs.
    /// </summary>
    public void Initialise(ChallengeEventData eventData, Action<string> onClick)
    {
        onClickFunc = onClick;

        BackendManager.Instance.MyChallengeManager.GetCurrentChallenge(false, (CurrentChallengeEvent challenge) =>
        {
            currentChallenge = challenge;
            challengeData = eventData;

            UpdateButton(false);
        });
    }

    /// <summary>
    /// bForce shows the in-progress panel even for an event that isn't current; both callers here
    /// pass false.
    /// </summary>
    private void UpdateButton(bool bForce)
    {
        // Computed before the other steps because DisplayChallengeInfo, UpdateLivesDisplay and
        // UpdateCostDisplay all read it; both objects must exist and their IDs must compare equal.
        bIsCurrentChallenge = currentChallenge != null && challengeData != null && (string.Compare(currentChallenge.challengeEventID, challengeData.uniqueID) == 0);
        DisplayChallengeInfo(bForce);
        UpdateLockedDisplay();
        UpdateCostDisplay();
    }

    private void DisplayChallengeInfo(bool bForce)
    {

        if (challengeNameTF != null)
            challengeNameTF.text = challengeData == null ? string.Empty : StringUtility.GetLocalizedString(challengeData.name);

        if (challengeInProgressRoot != null)
        {
            if (bForce || bIsCurrentChallenge)
            {
                challengeInProgressRoot.SetActive(true);
                UpdateChallengeEventDescriptions();
                UpdateLivesDisplay();
            }
            else
            {
                challengeInProgressRoot.SetActive(false);
            }
        }

        // Rewards are indexed by wins: rewardList[matchesWon] is what the player holds now and the
        // next entry is what one more win adds. E.g. with 5 rewards and 2 wins, current is index 2
        // and next index 3; at 4 wins there is no index 5, so next equals current and both deltas
        // read "+ 0".
        if (currentSCRewardAmountTF != null && currentChallenge != null && challengeData != null)
        {
            rewardData currentRewardData = GlobalAppData.instance.rewardDictionary[challengeData.rewardList[currentChallenge.matchesWon]];
            rewardData nextRewardData = new rewardData();
            if (challengeData.rewardList.Length > currentChallenge.matchesWon + 1)
                nextRewardData = GlobalAppData.instance.rewardDictionary[challengeData.rewardList[currentChallenge.matchesWon + 1]];
            else
                nextRewardData = currentRewardData;

            // Crate amounts depend on the player's arena level, so the same reward can show
            // different numbers in different arenas.
            StoreCrateData currentStoreCrateData = BackendManager.Instance.getCrateInfo(currentRewardData.itemID, GlobalAppData.instance.getArenaLevel());
            currentSCRewardAmountTF.text = currentStoreCrateData.scMax.ToString();
            currentCardRewardAmountTF.text = currentStoreCrateData.cardCount.ToString();

            StoreCrateData nextStoreCrateData = BackendManager.Instance.getCrateInfo(nextRewardData.itemID, GlobalAppData.instance.getArenaLevel());
            // Shows the gain from one more win as a difference, e.g. scMax 100 now and 150 next
            // gives "+ 50".
            nextSCRewardAmountTF.text = "+ " + (nextStoreCrateData.scMax - currentStoreCrateData.scMax).ToString();
            nextCardRewardAmountTF.text = "+ " + (nextStoreCrateData.cardCount - currentStoreCrateData.cardCount).ToString();
        }

        if (timerTF != null && challengeData != null)
        {
            System.DateTime sTime = TimeHelper.ParseStringToTime(challengeData.startDate, true);
            System.DateTime eTime = TimeHelper.ParseStringToTime(challengeData.endDate, true);

            System.DateTime serverTime = GlobalAppData.instance.GetServerTime();
            // Server time decides the phase: before the start the countdown targets the start
            // date, from then on the end date.
            if (serverTime < sTime)
                timerTF.text = StringUtility.GetLocalizedString("startsIn") + " " + TimeHelper.GetRemainingTimeString(sTime);
            else
                timerTF.text = StringUtility.GetLocalizedString("endsIn") + " " + TimeHelper.GetRemainingTimeString(eTime);
        }
    }

    private void UpdateLockedDisplay()
    {
        if (LockedDisplay != null)
        {
            // Hidden first so a button that was locked on an earlier update no longer shows the
            // overlay once the player qualifies.
            LockedDisplay.SetActive(false);

            int currentPlayerLevel = GlobalAppData.instance.GetPlayerLevelInfo().playerLevel;
            int lockedUntilLevel = GlobalAppData.instance.globalVariableDictionary.challengeUnlockLevel();

            // E.g. player level 4 with unlock level 5 locks the button; at level 5 it is unlocked.
            bLocked = currentPlayerLevel < lockedUntilLevel;

            if (bLocked)
            {
                LockedDisplay.SetActive(true);
                if (lockedTF != null)
                    lockedTF.text = string.Format(StringUtility.GetLocalizedString("clan_LockedMessage"), lockedUntilLevel.ToString());
            }
        }
    }

    private void UpdateCostDisplay()
    {
        if (priceDisplay != null)
        {
            // A price is shown only for an event the player could join: hidden for the running
            // event and when there is no event data.
            if (bIsCurrentChallenge || challengeData == null)
            {
                priceDisplay.SetActive(false);
            }
            else
            {
                priceDisplay.SetActive(true);
                if (BackendManager.Instance.IsFree(challengeData))
                    priceTF.text = StringUtility.GetLocalizedString("free");
                else
                    priceTF.text = challengeData.entryCostHC.ToString();
            }
        }
    }

    private void UpdateChallengeEventDescriptions()
    {
        // Stays 0 when there is no current challenge, so the win label shows "0".
        int matchesWon = 0;
        if (currentChallenge != null)
        {
            matchesWon = currentChallenge.matchesWon;

            if (progressBar != null)
            {
                // One block per reward step after the first, e.g. 6 rewards give 5 blocks, with
                // the first matchesWon of them filled.
                progressBar.Initialise(challengeData.rewardList.Length - 1, currentChallenge.matchesWon);
            }
        }

        if (winCounterTF != null)
            winCounterTF.text = currentChallenge == null ? "0" : matchesWon.ToString();

        if (SpriteFillHandler != null)
        {
            // Fraction of the event's maxWins reached, looked up by the current challenge's event
            // ID, e.g. 3 of 9 wins gives 0.333; zero wins plays no animation.
            float amount = ((float)matchesWon / GlobalAppData.instance.challengeEventDataDictionary[currentChallenge.challengeEventID].maxWins);
            if (amount > 0)
                SpriteFillHandler.ShowAnimatedFill(amount);
        }
    }

    private void UpdateLivesDisplay()
    {
        if (bIsCurrentChallenge)
        {
            if (livesDisplayRoot != null)
            {
                livesDisplayRoot.SetActive(true);

                // Lives are counted against three: with 1 remaining, 2 are lost and icons 0 and 1
                // are shown, so each visible icon marks a lost life.
                int lostLives = 3 - currentChallenge.remainingLives;

                for (int i = 0; i < livesDisplay.Length; ++i)
                {
                    livesDisplay[i].gameObject.SetActive(lostLives > i);
                }
            }
            
        }
        else
        {
            if (livesDisplayRoot != null)
                livesDisplayRoot.SetActive(false);
        }
    }

    public void OnClick()
    {
        if (bLocked)
            return;

        // Without a callback the click does nothing; without event data the callback receives
        // null.
        if (onClickFunc != null)
        {
            if (challengeData != null)
                onClickFunc(challengeData.uniqueID);
            else
                onClickFunc(null);
        }
    }
}
