/*
 * Lets the player browse saved hands, create new ones and choose which to use. Initialise records
 * the profile's hand list and current index. Each tab selection stores changeHandTo and redraws
 * the hand and the tabs. OnSelectClicked applies the choice only when it differs from the starting
 * hand, saving the profile and re-initialising the deck screen. playerHands is the profile's own
 * list, so hands created here enter the profile immediately, even if the popup closes without a
 * selection.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HandSelectPopupHandler : MonoBehaviour {

    private List<HandData> playerHands = null;

    private int oldHandPos;


    [SerializeField]
    Button[] handTabs;
    [SerializeField]
    Button[] createHandTabs;

    /// <summary>
    /// Stays -1 until SelectTab runs; while it is -1, CreateNewHand copies from oldHandPos.
    /// </summary>
    private int changeHandTo = -1;


    [SerializeField]
    HandDisplayHandler handDisplay;

    [SerializeField]
    Text deckDisplay = null;


    public void Initialise()
    {
        gameObject.SetActive(true);
        playerHands = GlobalAppData.instance.playerProfile.hands;
        oldHandPos = GlobalAppData.instance.playerProfile.currentHand;
        showDeck(GlobalAppData.instance.playerProfile.currentHand);
    }

    void showDeck(int deckNumber)
    {
        UpdateHandElements(deckNumber);
        InitialiseHandTabs(deckNumber);
        // The tab label is one-based and zero-padded, so index 0 shows "01".
        deckDisplay.text = (deckNumber + 1).ToString("00");
    }


    /// <summary>
    /// The selected tab is a non-interactable deck tab, and other hands with unit ids are deck
    /// tabs. The first empty or missing slot is an active create tab, and later ones are inactive.
    /// For example, with 2 hands, 4 tabs and tab 0 selected, tab 1 is a deck tab, tab 2 an active
    /// create tab and tab 3 an inactive one.
    /// </summary>
    void InitialiseHandTabs(int currentSelected)
    {
        bool bNextAfterFull = false;
        for (int i = 0; i < handTabs.Length; i++)
        {
            if (currentSelected == i)
            {
                setDeckTab(i, true);
            }
            else if (i < playerHands.Count)
            {
                if (GlobalAppData.instance.playerProfile.hands[i].unitIDs != null)
                {
                    setDeckTab(i, false);
                }
                else
                {
                    if (!bNextAfterFull)
                    {
                        setLockedTab(i, true);
                        bNextAfterFull = true;
                    }
                    else
                    {
                        setLockedTab(i, false);
                    }
                }
            }
            else
            {
                if (i == playerHands.Count)
                {
                    if (!bNextAfterFull)
                    {
                        setLockedTab(i, true);
                    }
                    else
                    {
                        setLockedTab(i, false);
                    }
                    continue;
                }
                if (i > playerHands.Count)
                {
                    setLockedTab(i, false);
                }
            }
        }
    }

    void setDeckTab(int index, bool selected)
    {
        handTabs[index].gameObject.SetActive(true);
        handTabs[index].interactable = !selected;
        createHandTabs[index].gameObject.SetActive(false);
    }

    void setLockedTab(int index, bool active)
    {
        handTabs[index].gameObject.SetActive(false);
        createHandTabs[index].gameObject.SetActive(true);
        createHandTabs[index].interactable = active;
    }

    void UpdateHandElements(int currentSelected)
    {
        handDisplay.Initialise(playerHands[currentSelected], null, null, null, null);
    }

    public void SelectTab(int index)
    {
        changeHandTo = index;
        showDeck(changeHandTo);
    }

    public void CreateNewHand(int index)
    {
        // A new hand copies the chosen hand, or the starting hand if no tab has been picked yet.
        int current = changeHandTo < 0 ? oldHandPos : changeHandTo;
        // An index at or past the end appends one copy, and SelectTab then shows that index, so
        // the index must equal the old count. A slot whose unitIDs is null is replaced in place
        // instead.
        if (index >= playerHands.Count)
        {

            HandData newHand = new HandData(playerHands[current]);
            GlobalAppData.instance.playerProfile.hands.Add(newHand);
        }
        else if (GlobalAppData.instance.playerProfile.hands[index].unitIDs == null)
        {
            HandData newHand = new HandData(playerHands[current]);
            playerHands[index] = newHand;

        }
        else
        {
            Debug.LogError("TRYING TO OVERWRITE AN EXISTING DECK (this should not happen yet)");
        }

        SelectTab(index);
    }

    void UpdateServerCallback(bool bSuccess)
    {
    }

    public void OnSelectClicked()
    {
       
        // The save result is not acted on, because UpdateServerCallback is empty.
        if(changeHandTo >= 0 && changeHandTo != oldHandPos)
        {
            GlobalAppData.instance.ChangeHandIndex(changeHandTo);
            GlobalAppData.instance.SaveProfileToServer(UpdateServerCallback);
            UIManager.instance.ReInitialiseDeckScreen();
        }
        gameObject.SetActive(false);
    }
}
