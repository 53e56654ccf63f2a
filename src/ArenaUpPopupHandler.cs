/*
 * Fills the popup shown on reaching a new arena and runs a stored callback when it closes.
 * Initialise writes the arena number, header, GoDown and GoUp thresholds and request and donation
 * amounts. It then fills the card slots with units whose arena equals the new arena level. Close
 * calls the callback before hiding the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Com.Solnolio.Karma;

public class ArenaUpPopupHandler : MonoBehaviour
{
    #region Fields
    [SerializeField]
    private Text arenaTF = null;
    [SerializeField]
    private Text arenaLevelTF = null;
    [SerializeField]
    private Text towerLevelTF = null;
    [SerializeField]
    private CardHandler[] newCards = null;
    [SerializeField]
    private Text commonRequestAmountTF = null;
    [SerializeField]
    private Text rareRequestAmountTF = null;
    [SerializeField]
    private Text commonDonateAmountTF = null;
    [SerializeField]
    private Text rareDonateAmountTF = null;
    [SerializeField]
    private Text perviousArenaTF = null;
    [SerializeField]
    private Text nextArenaTF = null;
    [SerializeField]
    private GameObject nextArenaMedalIcon = null;

    private int arenaLevel;
    private Action callback;
    #endregion


    #region Life Time
    public void Initialise(arenaData data, Action callback)
    {
        this.callback = callback;
        arenaLevel = data.Arena;
        arenaLevelTF.text = arenaLevel.ToString();
        towerLevelTF.text = arenaLevel.ToString();

        // Arenas below the campaign count get the header that also announces a new sector; the
        // rest get the arena-only header.
        if (arenaLevel < GlobalAppData.instance.globalVariableDictionary.campaignCount()) 
        {
            arenaTF.text = StringUtility.GetLocalizedString("newArenaAndSectorHeader");
        }
        else
        {
            arenaTF.text = StringUtility.GetLocalizedString("newArenaHeader");
        }

        perviousArenaTF.text    = data.GoDown.ToString();
        nextArenaTF.text        = data.GoUp.ToString();

        // A GoUp above 9000 is treated as having no next arena: the number is replaced by text and
        // the medal icon is hidden.
        if (data.GoUp > 9000)
        {
            nextArenaTF.text = StringUtility.GetLocalizedString("arenaUpPopup_highestArenaReached");
            nextArenaMedalIcon.SetActive(false);
        }

        commonRequestAmountTF.text = data.requestAmountCommon.ToString();
        commonDonateAmountTF.text = data.donateAmountCommon.ToString();
        rareRequestAmountTF.text = data.requestAmountRare.ToString();
        rareDonateAmountTF.text = data.donateAmountRare.ToString();

        findNewCardsForThisArena();
    }

    /// <summary>
    /// Get all units that are not token or heroes and theyre supposed to be active and
    /// theyre arena is the one we came from
    /// </summary>
    private void findNewCardsForThisArena()
    {
        // Matches keep the order of GlobalAppData.instance.units, so slots fill in that order.
        List<unitData> currentArenaCards = new List<unitData>();
        foreach(unitData _unitData in GlobalAppData.instance.units)
        {
            if (_unitData.bActive && _unitData.arena == arenaLevel && _unitData.rarity >= 0)
            {
                currentArenaCards.Add(_unitData);
            }
        }

        // We got all the available cards in the current arena
        // if there are fewer cards than slots we make sure the unused slots disappear from the ui
        for (int i = currentArenaCards.Count; i < newCards.Length; i++)
        {
            newCards[i].gameObject.SetActive(false);
        }
        
        // Cards beyond the slot count are dropped. Five matches and four slots fill slots 0 to 3;
        // two matches fill 0 and 1, with 2 and 3 hidden by the loop above.
        for (int i = 0; i < currentArenaCards.Count; i++)
        {
            if (i < newCards.Length)
            {
                newCards[i].gameObject.SetActive(true);
                newCards[i].Initialise(currentArenaCards[i]);
            }
        }
    }

    /// <summary>
    /// The callback runs before the popup is deactivated and runs on every Close, since it is not
    /// cleared.
    /// </summary>
    public void Close()
    {
        if (callback != null)
        {
            callback();
        }

        gameObject.SetActive(false);
    }
    #endregion
}
