/*
 * Drives the challenge popup, switching between a list of live events and a detail view for one
 * event. Initialise asks the backend for the player's current challenge and opens its details if
 * there is one, otherwise the list. Picking a list entry sets selectedEvent and opens its details.
 * The button commands join the selected event, checking hard currency for paid events, or start a
 * match in the current challenge. A successful join reloads currencies and runs Initialise again,
 * so the screen shows the new current challenge.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ChallengesPopupHandler : MonoBehaviour
{
    #region Fields
    [SerializeField]
    private GameObject eventListRoot = null;
    [SerializeField]
    private ChallengeDetailRootHandler eventDetailRoot = null;
    [SerializeField]
    private ChallengeButtonHandler eventInfoRoot = null;
    [SerializeField]
    private ScrollRect scroller = null;
    [SerializeField]
    private RectTransform scrollContent = null;
    [SerializeField]
    private ChallengeButtonHandler scrollerEntry = null;

    private screenState currentState = screenState.uninitialised;
    private CurrentChallengeEvent currentChallenge = null;
    private ChallengeEventData selectedEvent = null;
    #endregion


    public void Initialise()
    {
        gameObject.SetActive(true);
        // Resetting to uninitialised makes the next ToggleScreenState always act, even if the
        // popup was left on the same screen.
        currentState = screenState.uninitialised;

        BackendManager.Instance.MyChallengeManager.GetCurrentChallenge(true, (challenge) => {
            currentChallenge = challenge;
            if (currentChallenge != null)
            {
                // The dictionary lookup throws if the current challenge's event ID has no entry.
                selectedEvent = GlobalAppData.instance.challengeEventDataDictionary[currentChallenge.challengeEventID];
            }
            else
            {
                selectedEvent = null;
            }
            
            screenState newState = (currentChallenge != null) ? screenState.challengeDetails : screenState.challengeList;
            ToggleScreenState(newState);
        });
    }

    private void ToggleScreenState(screenState state)
    {
        // Repeat requests for the shown screen are ignored, so "back" while already on the list
        // does not rebuild it.
        if (state == currentState) return;
        currentState = state;

        switch (currentState)
        {
            case screenState.challengeList:
                InitialiseChallengeList();
                break;
            case screenState.challengeDetails:
                InitialiseChallengeDetails();
                break;
        }
    }


    #region Initialisers
    private void InitialiseChallengeList()
    {
        eventListRoot.SetActive(true);
        eventDetailRoot.gameObject.SetActive(false);

        PopulateScrollingList();
    }

    private void InitialiseChallengeDetails()
    {
        eventListRoot.SetActive(false);
        eventDetailRoot.gameObject.SetActive(true);

        eventDetailRoot.Initialise(currentChallenge, selectedEvent, IsSelectedEventTheCurrentEvent());
    }

    private void PopulateScrollingList()
    {
        ClearList();

        foreach (ChallengeEventData eventData in GlobalAppData.instance.challengeEventList)
        {
            DateTime previewDate = TimeHelper.ParseStringToTime(eventData.previewDate, true);
            DateTime endDate = TimeHelper.ParseStringToTime(eventData.endDate, true);
            // Events are judged against server time, not device time.
            DateTime today = GlobalAppData.instance.GetServerTime();

            // Only handle challenges event thats live
            if (today >= previewDate && today <= endDate)
            {
                ChallengeButtonHandler tmp = Instantiate(scrollerEntry);
                // Passing false keeps the entry's own local layout values under the scroll
                // content.
                tmp.transform.SetParent(scrollContent, false);
                tmp.Initialise(eventData, OnEventClick);
            }
        }
    }
    #endregion


    #region Event Listeners
    /// <summary>
    /// The clicked event may differ from the current challenge's event; InitialiseChallengeDetails
    /// passes IsSelectedEventTheCurrentEvent so the detail view can tell the two apart.
    /// </summary>
    private void OnEventClick(string id)
    {
        selectedEvent = GlobalAppData.instance.challengeEventDataDictionary[id];
        ToggleScreenState(screenState.challengeDetails);
    }

    /// <summary>
    /// Commands other than "back", "join" and "fight" are ignored.
    /// </summary>
    public void OnButtonPress(string cmd)
    {
        switch (cmd)
        {
            case "back":
                ToggleScreenState(screenState.challengeList);
                break;

            case "join":
                AttemptToJoinChallenge();
                break;

            case "fight":
                AttemptToStartMatch();
                break;
        }
    }
    #endregion


    #region Functionality
    private void AttemptToJoinChallenge()
    {
        if (selectedEvent == null)
        {
            Debug.LogWarning("Attempting to join a challenge event, but one has not been selected");
            return;
        }

        // We need to check if you have enough hard currency to enter this thing
        //      If you don't then we offer to take you to the store's currency bundles

        if (BackendManager.Instance.IsFree(selectedEvent) == true)
        {
            // Its free so you can join it
            BackendManager.Instance.JoinChallenge(selectedEvent, JoinChallengeCallback);
        }
        else
        {
            // Its not free, so check if we can afford it
            int playerHC = (int)GlobalAppData.instance.playerProfile.hardCurrency;
            // Hard currency is truncated to int before the check, and a balance equal to the cost
            // is enough.
            if (playerHC < selectedEvent.entryCostHC)
            {
                PopupData data;
                data = new PopupData();
                data.bCancel = true;
                data.headerText = StringUtility.GetLocalizedString("Err_header");
                data.bodyText = StringUtility.GetLocalizedString("Popup_TextOutOfCredits");
                // The callback receives whether the player confirmed the popup.
                data.callback = ChallengePurchaseFailCallback;
                UIManager.instance.ShowPopup(data);
            }
            else
            {
                // We have the money so proceed
                BackendManager.Instance.JoinChallenge(selectedEvent, JoinChallengeCallback);
            }
        }
    }

    private void JoinChallengeCallback(bool bSuccess)
    {
        // A failed join leaves the screen as it is.
        if (bSuccess == false)
        {
            return;
        }

        AlmeliaUtility.ReloadCurrencies();

        // Running Initialise again refetches the current challenge, which now leads to the detail
        // view.
        Initialise();
    }

    private void ChallengePurchaseFailCallback(bool bConfirm)
    {
        // Only a confirmation acts: the player is taken to the store's currency bundles and this
        // popup closes.
        if (bConfirm)
        {
            UIManager.instance.GotToStoreAndViewCurrencyBundles();
            Close();
        }
    }
    

    public void AttemptToStartMatch()
    {
        // Needs both a current challenge and a selected event; otherwise nothing happens.
        if (currentChallenge != null && selectedEvent != null)
        {
            // Lives are counted for the whole event, not per match
            int lives = selectedEvent.maxLives - currentChallenge.remainingLives;
            // With maxLives 3 and remainingLives 1, 2 is passed to StartChallenge.
            GameManager.Instance.StartChallenge(selectedEvent, currentChallenge.matchesWon, lives);
        }
    }

    public void Close()
    {
        // Clearing on close means the list is built from scratch the next time it is shown.
        ClearList();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns false with no current challenge; otherwise true when the selected event's unique ID
    /// equals the current challenge's event ID.
    /// </summary>
    private bool IsSelectedEventTheCurrentEvent()
    {
        bool ret = false;
        if (currentChallenge != null)
        {
            ret = string.Compare(selectedEvent.uniqueID, currentChallenge.challengeEventID) == 0;
        }

        return ret;
    }
    #endregion


    #region Helpers
    /// <summary>
    /// Destroys entries from the last child back; Destroy takes effect at the end of the frame, so
    /// childCount stays the same during the loop.
    /// </summary>
    private void ClearList()
    {
        int num = scrollContent.transform.childCount;
        if (num > 0)
        {
            for (int i = num - 1; i >= 0; i--)
            {
                Destroy(scrollContent.transform.GetChild(i).gameObject);
            }
        }
    }
    #endregion

    private enum screenState
    {
        uninitialised = 0,
        challengeList = 1,
        challengeDetails = 2,
    }
}
