/*
 * Shows the deck editor: the active hand with its commander, hero and card slots, and a scroller
 * of cards that can go into it. Initialise draws the hand at GlobalAppData.activeDeckIndex and
 * rebuilds the scroller. Placing a card takes two steps. Confirming a card from the info popup
 * stores it in selectedCard. Clicking a hand slot then writes its ID into the active hand, saves,
 * and rebuilds both views. Every method reads and writes the hand through
 * GlobalAppData.instance.playerProfile.hands indexed by activeDeckIndex.
 */
using GameSparks.Api.Responses;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DeckScreenHandler : ScreenHandlerBase
{
    [SerializeField] private HandDisplayHandler handDisplay;
    [SerializeField] private CardInfoPopupHandler cardInfoDisplay;
    [SerializeField] private CommanderInfoPopupHandler commanderInfoDisplay;
    [SerializeField] private GridLayoutGroup commanderSpecialUnitsScrollerContent;

    [SerializeField] private GridLayoutGroup cardScrollerContent;
	[SerializeField] private CardHandler UnitCardPrefab;
	[SerializeField] private GameObject selectedStateUI;
    [SerializeField] private CardHandler selectedUnitDisplay;
    [SerializeField] private Text currentSelectedDeckTF;
    [SerializeField] private Text cardCountTF;

    [SerializeField] private SelectCommanderPopupHandler selectCommanderPopup;
    [SerializeField] private HandSelectPopupHandler handSelectPopupHandler;
    
    /// <summary>
    /// Card waiting to be placed; null means hand slot clicks only show card info.
    /// </summary>
    private unitData selectedCard = null;

    public override void Initialise()
    {
        base.Initialise();
        updateHandDisplay(GlobalAppData.instance.activeDeckIndex);
		PopulateCardScroller();
    }

    public void updateHandDisplay(int deckNumber)
    {
        // An out-of-range deck number resets both the stored active index and the shown deck to 0,
        // so hands must hold at least one entry.
        if (deckNumber >= GlobalAppData.instance.playerProfile.hands.Count)
        {
            GlobalAppData.instance.ChangeHandIndex(0);
            deckNumber = 0;
        }

        // A hand with no commander falls back to deck 0 and also resets the stored active index.
        if (string.IsNullOrEmpty(GlobalAppData.instance.playerProfile.hands[deckNumber].generalID))
        {
            GlobalAppData.instance.ChangeHandIndex(0);
            deckNumber = 0;
        }

        HandData hand = GlobalAppData.instance.playerProfile.hands[deckNumber];

        // handDisplay routes commander, hero, card and slot clicks back to the methods below.
        handDisplay.Initialise(hand, OnCommanderSelect, OnHeroUnitClick, OnCardSelect, OnHandClick);

        // The deck number is shown one-based with two digits, e.g. index 0 shows "01".
        currentSelectedDeckTF.text = (deckNumber + 1).ToString("00");
    }

    public void OpenSelectHandPopup()
    {
        handSelectPopupHandler.Initialise();
    }

    public void ShowSpecificDeck(int deckNumber)
    {
        updateHandDisplay(deckNumber);
    }

    private void PopulateCardScroller()
    {
		// Unity's Destroy takes effect at frame end, so the child count does not change during the
		// loop and every old card object is removed before the new ones are added.
		int numChildren = cardScrollerContent.transform.childCount;
		if (numChildren > 0)
		{
			for (int i = numChildren - 1; i >= 0; i--)
			{
				Destroy(cardScrollerContent.transform.GetChild(i).gameObject);
			}
		}

        List<unitData> ownedUnits = new List<unitData>();
        List<unitData> unownedUnits = new List<unitData>();

        // totalCount counts every unit already in the active hand plus every active unit with
        // non-zero cost, including Special units, which are still left out of the scroller.
        int totalCount = 0;
        foreach (unitData unit in GlobalAppData.instance.units)
        {
            //We can not change cost of heroes
            //if hand contain any hero (or dropdown-heroes) then we add count and continue
            if (GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.activeDeckIndex].unitIDs.Contains(unit.uniqueID))
            {
                totalCount++;
                continue;
            }

            //If cost is == 0 then skip - its hero or special and not able to upgrade
            if (unit.cost == 0 || !unit.bActive)
            {
                continue;
            }
            totalCount++;

            if (unit.cardType == "Special")
            {
                continue;
            }

            // Ownership is decided by the unit ID being a key in cardCollection.
            if (GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(unit.uniqueID))
            {
                ownedUnits.Add(unit);
            }
            else
            {
                unownedUnits.Add(unit);
            }
        }

		if (cardCountTF != null)
		{
			// For example, 12 collection entries give a label of "10 / totalCount".
			int availableCount = GlobalAppData.instance.playerProfile.cardCollection.Count - 2; //Subtract for space and master deck.
			cardCountTF.text = availableCount.ToString() + " / " + totalCount.ToString();
		}

        // OrderBy is a stable sort, so units of the same arena keep their order from
        // GlobalAppData.units.
        ownedUnits = ownedUnits.OrderBy(u => u.arena).ToList();
        unownedUnits = unownedUnits.OrderBy(u => u.arena).ToList();

        List<unitData> allUnits = GlobalAppData.instance.units;

        // This second pass appends inactive coming-soon units after the sorted unowned list, so
        // they appear last and unsorted.
        foreach (unitData unit in allUnits)
        {
            //skip cards that are already in the hand
            if (GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.activeDeckIndex].unitIDs.Contains(unit.uniqueID))
            {
                continue;
            }
            //show the cards that are both in testing mode and are visibel on the server
            if (!unit.bActive && unit.bComingSoon) 
            {
                unownedUnits.Add(unit);
            }
        }


        // Owned cards are created first, so they always precede unowned ones in the scroller.
        foreach (unitData unit in ownedUnits)
		{
			CardHandler cardDisplay = Instantiate(UnitCardPrefab);
            cardDisplay.Initialise(unit, OnCardSelect);
            cardDisplay.gameObject.transform.SetParent(cardScrollerContent.gameObject.transform, false);
        }

        foreach (unitData unit in unownedUnits)
        {
			CardHandler cardDisplay = Instantiate(UnitCardPrefab);
            cardDisplay.Initialise(unit, OnCardSelect);
            cardDisplay.gameObject.transform.SetParent(cardScrollerContent.gameObject.transform, false);
        }

        ownedUnits = null;
        unownedUnits = null;
    }

    void OnCardSelect(unitData unit, int index)
    {
        HandData hand = GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.activeDeckIndex];
        string SPID = hand.specialUnitID;

        // The last argument is false only when this card is the hand's special unit.
        cardInfoDisplay.Initialise(unit, MarkCardAsSelected, unit.uniqueID != SPID);
    }
    
    void OnSpecialUnitSelect(unitData unit, int index)
    {
        cardInfoDisplay.Initialise(unit, ChangeSpecialUnit, true);
    }

    void ChangeSpecialUnit(string id)
    {
        GlobalAppData.instance.ChangeSelectedSpecialUnit(id);
        updateHandDisplay(GlobalAppData.instance.activeDeckIndex);
    }

    void MarkCardAsSelected(string unitID)
    {
        // The dictionary indexer throws KeyNotFoundException for an ID that is not in
        // unitsDictionary.
        unitData unit = GlobalAppData.instance.unitsDictionary[unitID];
        if (unit != selectedCard)
        {
            selectedCard = unit;
        }

        // The scroller stays hidden and the selected card shown until CloseCardSelectUI runs.
        selectedStateUI.SetActive(true);
        selectedUnitDisplay.Initialise(unit);
        cardScrollerContent.gameObject.SetActive(false);
    }

    void OnHandClick (unitData unitData, int index)
    {
        string cardInHand = string.Empty;
        int handCount = GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.activeDeckIndex].unitIDs.Count;

        // A click at or past the end of the ID list leaves cardInHand empty.
        if (index < handCount)
        {
            cardInHand = GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.activeDeckIndex].unitIDs[index];           
        }

        // Pads the active hand to eight IDs with empty strings so any slot index 0 to 7 can be
        // assigned; for example a hand of 5 gets 3 empty entries.
        while(handCount < 8)
        {
            GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.activeDeckIndex].unitIDs.Add(string.Empty);
            handCount = GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.activeDeckIndex].unitIDs.Count;
        }

        if (selectedCard == null) // no card selected just shopw the info.
        {
            // With no card selected, a slot whose ID is not in the dictionary shows nothing.
            unitData selectedInHandUnit;
            if (!GlobalAppData.instance.unitsDictionary.TryGetValue(cardInHand, out selectedInHandUnit))
            {
                return;
            }
            cardInfoDisplay.Initialise(selectedInHandUnit, null, false);
            return;
            //check its not already in there
        }
        else if (cardInHand != selectedCard.uniqueID) //if its the same card its inthe hand then we dont do anything
        {
            HandData hand = GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.activeDeckIndex];
            hand.unitIDs[index] = selectedCard.uniqueID;
            // The display is refreshed before the hand is saved.
            updateHandDisplay(GlobalAppData.instance.activeDeckIndex);
            GlobalAppData.instance.SavePlayerHand();
        }
        
        //close card select ui
        CloseCardSelectUI();

        // Reached after a placement or when the selected card already sits in that slot; either
        // way the selection is cleared and the scroller rebuilt, which drops the placed card from
        // it.
        PopulateCardScroller();
    }

    public void CloseCardSelectUI()
    {
        // Clearing selectedCard puts hand slot clicks back into info-only mode.
        selectedCard = null;
        selectedStateUI.SetActive(false);
        cardScrollerContent.gameObject.SetActive(true);
    }

    void OnHeroUnitClick (unitData unit, int index)
    {
        cardInfoDisplay.Initialise(unit, null, false);
    }

	void OnCommanderSelect(string id)
	{
        commanderInfoDisplay.gameObject.SetActive(true);
        // The popup shows the active hand's commander rather than the passed id; the dictionary
        // lookup throws if generalID has no entry.
        commanderInfoDisplay.Initialise(GlobalAppData.instance.commanderDataDictionary[GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.activeDeckIndex].generalID], OpenCommanderSelectPopup, true);        
	}

    void OpenCommanderSelectPopup(string id)
    {
        selectCommanderPopup.gameObject.SetActive(true);
        selectCommanderPopup.Initialise(CloseCommanderSelectPopup, false);
    }

    void CloseCommanderSelectPopup()
    {
        // Redrawing the hand after closing lets a changed commander appear.
        selectCommanderPopup.gameObject.SetActive(false);
        updateHandDisplay(GlobalAppData.instance.activeDeckIndex);
    }
}
