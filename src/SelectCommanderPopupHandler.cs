/*
 * Lists every commander except the one in the current hand as cards; picking one changes the
 * player's general and closes the popup. Closing always notifies the tutorial first, then runs the
 * caller's close callback unless blocked. The popup never deactivates itself, so closing depends
 * on that callback.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class SelectCommanderPopupHandler : MonoBehaviour
{    
    [SerializeField]
    GridLayoutGroup cardScrollerContent;
    [SerializeField]
    CommanderCardHandler UnitCardPrefab;

    System.Action closeCallback;
    bool bBlockClose;

    public void Initialise(System.Action closeCallback, bool bBlockClose = false)
    {
        // With bBlockClose set, ClosePopup cannot close the popup; only selecting a commander
        // clears it.
        this.bBlockClose = bBlockClose;
        this.closeCallback = closeCallback;
        PopulateCardScroller();
    }

    private void PopulateCardScroller()
    {
        // Old cards are destroyed before new ones are added, so repeated Initialise calls do not
        // pile up cards.
        int childCount = cardScrollerContent.transform.childCount;
        if (childCount > 0)
        {
            for (int i = childCount - 1; i >= 0; i--)
            {
                Destroy(cardScrollerContent.transform.GetChild(i).gameObject);
            }
        }

        List<CommanderData> DataList = GlobalAppData.instance.commanderData;

        // Sorts GlobalAppData's own list in place by ascending indexPos, so other readers see the
        // new order; indexPos 3 and 1 compare as 2, which places 1 first.
        DataList.Sort((CommanderData x, CommanderData y) => {
            return x.indexPos - y.indexPos;
        });
        
        foreach (CommanderData data in DataList)
        {
            if (string.Compare(data.uniqueID, GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.playerProfile.currentHand].generalID) == 0)
            {                
                continue;
            }

            CommanderCardHandler handler = Instantiate(UnitCardPrefab);
            // Commanders missing from the profile's collection are still listed, flagged as
            // locked.
            bool bIsLocked = !GlobalAppData.instance.playerProfile.CommanderCollection.Contains(data.uniqueID);
			
            handler.Initialise(data, OnGeneralSelection, bIsLocked);
            // worldPositionStays false keeps the prefab's local layout, so the grid can position
            // it.
            handler.gameObject.transform.SetParent(cardScrollerContent.gameObject.transform, false);
        }        
    }

    void OnGeneralSelection(string id)
    {
        GlobalAppData.instance.ChangePlayerGeneral(id);
		// Clears the block so a selection always closes, even when the popup was opened with
		// bBlockClose.
		bBlockClose = false;
        ClosePopup();
    }

    public void ClosePopup()
    {
        GameObject tutorialUIs = GameObject.Find("TutorialElements");
        if (tutorialUIs != null)
        {
            TutorialUIManager tutorialManager = tutorialUIs.GetComponent<TutorialUIManager>();
            if (tutorialManager != null)
            {
                // The tutorial hears about the close before the block check, so it is notified
                // even when the popup stays open.
                tutorialManager.OnTutorialButtonPressed("selectCommander");
            }
        }

        if (bBlockClose)
        {
            return;
        }

        if(closeCallback != null)
        {
            closeCallback();
        }
    }
}
