/*
 * Drives the card detail popup. It fills an embedded card tile, the localized name and
 * description, a rarity badge, core stats and one weapon element per attack, and lets the player
 * select or upgrade the card. Initialise is for the player's own cards, InitialiseForOpponent
 * shows a fixed level with no buttons, and the CommanderData overload fills only the tile and
 * text. ShowUpgradeInfo stores whether an upgrade is possible in the upgrade button's interactable
 * flag, which then chooses between a next-level preview and plain stats. An upgrade request goes
 * to the backend manager, and OnCompleteUpgradeCallback refreshes other screens and rebuilds the
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CardInfoPopupHandler : MonoBehaviour
{

    private unitData unit;

    [SerializeField]
    private CardHandler unitIconHolder;
    [SerializeField]
    private Text unitNameTF;
    [SerializeField]
    private Text unitDescriptionTF;

    [SerializeField]
    private Button selectionButton;
    [SerializeField]
    private Button upgradeButton;
    [SerializeField]
    private Image rarityColorDisplay;
    [SerializeField]
    private Text rarityTF;

    [SerializeField]
    private GameObject upgradeInfoDisplay;
    [SerializeField]
    private Text upgradeCardCostTF;
    [SerializeField]
    private Text upgradeSCCostTF;

    [SerializeField]
    private CoreStatsDisplayHandler coreUnitStatDisplayHandler;
    [SerializeField]
    private WeaponDisplayElement[] weaponDisplayElements;
    [SerializeField]
    private CardUpgradePopupHandler upgradePopup;
    private Action<string> onSelectCallback;

    /// <summary>
    /// ID handed to the select callback. Both unit initialisers set it to the unit's ID.
    /// </summary>
    private string callbackID = string.Empty;
    [SerializeField]
    private TutorialUIManager tutorialManager;

    /// <summary>
    /// bSelectable only matters for owned cards; unowned cards never show the select button.
    /// </summary>
    public void Initialise(unitData unit, Action<string> callback, bool bSelectable = true)
    {
        gameObject.SetActive(true);
        ProfileData player = GlobalAppData.instance.playerProfile;
        this.unit = unit;
        onSelectCallback = callback;
        callbackID = unit.uniqueID;
        unitIconHolder.Initialise(unit);
        // The text comes from localization keys built from the unit ID plus "_name" or "_desc".
        unitNameTF.text =  StringUtility.GetLocalizedString(unit.uniqueID + "_name");
        unitDescriptionTF.text = StringUtility.GetLocalizedString(unit.uniqueID + "_desc");
        updateRarityDisplay(unit.rarity);
        if (!GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(unit.uniqueID))
        {
            selectionButton.gameObject.SetActive(false);
        }
        else
        {
            selectionButton.gameObject.SetActive(bSelectable);
        }

        //Upgrade info
        upgradeButton.gameObject.SetActive(true);
        // ShowUpgradeInfo sets upgradeButton.interactable, and that flag is reused below to mean
        // an upgrade is possible right now.
        ShowUpgradeInfo();
        if (upgradeButton.interactable)
        {
            // The preview level is the owned level plus one, e.g. level 3 previews level 4. A card
            // not in the collection previews level 1.
            int nextLevel = 1;
            if (GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(unit.uniqueID))
            {
                nextLevel = GlobalAppData.instance.playerProfile.cardCollection[unit.uniqueID].level + 1;
            }
            coreUnitStatDisplayHandler.InitialiseAndShowUpgradeInfo(unit, nextLevel, false);
        }
        else
        {
            // When no upgrade is possible, heroes show stats at the player's level and other units
            // show their base stats.
            if (unit.cardType.Equals("Hero"))
            {
                coreUnitStatDisplayHandler.InitialiseForOpponent(unit, GlobalAppData.instance.GetPlayerLevelInfo().playerLevel);
            }
            else
            {
                coreUnitStatDisplayHandler.Initialise(unit);
            }
        }

        // All weapon elements are hidden first, so extra weapons from a previously shown unit
        // don't stay visible.
        foreach (WeaponDisplayElement element in weaponDisplayElements) { element.gameObject.SetActive(false); }
        // For the unit with ID ud_3_08, the weapons come from the unit it spawns, looked up by
        // spawnUnitId. Only the local parameter is replaced; this.unit still holds the card.
        if(unit.uniqueID == "ud_3_08")
        {
            unit = GlobalAppData.instance.unitsDictionary[unit.spawnUnitId];
        }
        // attacks is a colon-separated list of weapon IDs, so two IDs fill elements 0 and 1. Each
        // ID and its actionDataID must exist in the global dictionaries, and there must be at
        // least as many display elements as IDs, or the lookups throw.
        if (!string.IsNullOrEmpty(unit.attacks))
        {
            char[] splitter = new char[1]{ ':' };
            string[] weaponIDs = unit.attacks.Split(splitter);
            for(int i = 0; i < weaponIDs.Length; i++)
            {
                attackData currentWeapon = GlobalAppData.instance.weaponsDictionary[weaponIDs[i]];
                IUniqueId currentWeaponEffect = GlobalAppData.instance.weaponEffectsDictionary[currentWeapon.actionDataID];
                weaponDisplayElements[i].gameObject.SetActive(true);
                // Lifetime is passed only for spells; every other entity type gets 0.
                float lifetime = unit.entityType == "Spell" ? unit.lifetime : 0;
                if (upgradeButton.interactable)
                {
                    int nextLevel = 1;
                    if (GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(unit.uniqueID))
                    {
                        nextLevel = GlobalAppData.instance.playerProfile.cardCollection[unit.uniqueID].level + 1;
                    }
                    weaponDisplayElements[i].InitialiseAndShowUpgrades(currentWeaponEffect, currentWeapon, nextLevel, false, lifetime);
                }
                else
                {
                    weaponDisplayElements[i].Initialise(currentWeaponEffect, currentWeapon, unit.rarity < 0, false, unit.cardType.Equals("Hero") ? GlobalAppData.instance.GetPlayerLevelInfo().playerLevel : 0, lifetime);
                }
            }
        }

        if(tutorialManager != null)
        {
            tutorialManager.OnTutorialCardPressed(unit.uniqueID);
        }
    }

    /// <summary>
    /// Rarity -1 uses the hero colour and label. Any other value indexes rarityColors and builds
    /// the key "rarity" plus the number, e.g. 2 gives "rarity2", so it must be a valid index.
    /// </summary>
    private void updateRarityDisplay(int rarity)
    {
        if(rarity == -1)
        {
            rarityColorDisplay.color = GlobalColors.instance.heroUnitColor;
            rarityTF.text = StringUtility.GetLocalizedString("rarityHero");
        }
        else
        {
            rarityColorDisplay.color = GlobalColors.instance.rarityColors[rarity];
            rarityTF.text = StringUtility.GetLocalizedString("rarity" + rarity);
        }
    }

    /// <summary>
    /// Null upgrade info disables the button. Below the maximum level for the unit's rarity, the
    /// cost at the current level is shown (upgradeCosts[3] at level 3). The button is enabled only
    /// when soft currency covers scCost and enough copies are owned. At the maximum level the
    /// button is disabled. Only the close command switches the cost panel off.
    /// </summary>
    private void ShowUpgradeInfo()
    {
        UpgradeInformation running = GlobalAppData.instance.GetUpgradeInfo(unit.uniqueID);

        if (running == null)
        {
            upgradeButton.interactable = false;
            return;
        }

        if (running.cardInfo.level < GlobalAppData.instance.upgrades[running.unit.rarity].MaxLevel)
        {
            UpgradeCostData costData = GlobalAppData.instance.upgrades[running.unit.rarity].upgradeCosts[running.cardInfo.level];
            upgradeInfoDisplay.SetActive(true);
            upgradeCardCostTF.text = costData.cardCost.ToString();
            upgradeSCCostTF.text = costData.scCost.ToString();

            if (GlobalAppData.instance.playerProfile.softCurrency >= costData.scCost && running.cardInfo.owned >= running.upgInfo.cardCost)
            {
                upgradeButton.interactable = true;
            }
            else
            {
                upgradeButton.interactable = false;
            }
        }
        else
        {
            upgradeButton.interactable = false;
        }
    }

    /// <summary>
    /// Opponent view: no select callback and both buttons hidden. Stats and weapons are shown at
    /// the given level without reading the player's collection.
    /// </summary>
    public void InitialiseForOpponent(unitData data, int level)
    {
        gameObject.SetActive(true);
        unit = data;
        onSelectCallback = null;
        callbackID = unit.uniqueID;

        unitIconHolder.InitialiseForOpponent(unit, level, null);
        updateRarityDisplay(unit.rarity);
        unitNameTF.text = StringUtility.GetLocalizedString(unit.uniqueID + "_name");
        unitDescriptionTF.text = StringUtility.GetLocalizedString(unit.uniqueID + "_desc");

        selectionButton.gameObject.SetActive(false);
        upgradeButton.gameObject.SetActive(false);

        coreUnitStatDisplayHandler.InitialiseForOpponent(data, level);

        foreach (WeaponDisplayElement element in weaponDisplayElements) { element.gameObject.SetActive(false); }

        if (!string.IsNullOrEmpty(unit.attacks))
        {
            char[] splitter = new char[1] { ':' };
            string[] weaponIDs = unit.attacks.Split(splitter);
            for (int i = 0; i < weaponIDs.Length; i++)
            {
                attackData currentWeapon = GlobalAppData.instance.weaponsDictionary[weaponIDs[i]];
                IUniqueId currentWeaponEffect = GlobalAppData.instance.weaponEffectsDictionary[currentWeapon.actionDataID];
                weaponDisplayElements[i].gameObject.SetActive(true);
                weaponDisplayElements[i].Initialise(currentWeaponEffect, currentWeapon, unit.rarity < 0, true, level);
            }
        }
    }


    /// <summary>
    /// Refreshes only the card tile and text. Stats, weapons and buttons keep whatever the previous
    /// initialisation left, and unit is not changed.
    /// </summary>
    public void Initialise(CommanderData unit, Action<string> callback)
    {
        onSelectCallback = callback;
        unitIconHolder.Initialise(unit, null);
        unitNameTF.text =  StringUtility.GetLocalizedString(unit.uniqueID + "_name");
        unitDescriptionTF.text = StringUtility.GetLocalizedString(unit.uniqueID + "_desc");
    }

    /// <summary>
    /// Commands arrive as strings, and unknown ones are ignored.
    /// </summary>
    public void OnButtonPressed(string cmd)
    {
        switch (cmd)
        {
            // Clearing the cost texts and panel here stops old costs from showing the next time
            // the popup opens.
            case "close":
                upgradeInfoDisplay.SetActive(false);
                upgradeCardCostTF.text = string.Empty;
                upgradeSCCostTF.text = string.Empty;

                gameObject.SetActive(false);
                break;
            case "select":
                // Select reports callbackID, then closes the popup through the close branch.
                if (onSelectCallback != null) { onSelectCallback(callbackID); }
                OnButtonPressed("close");
                break;
            case "upgrade":
                // unit is null, for example, when only the commander overload has run.
                if (unit == null)
                {
                    Debug.LogWarning("ATTEMPTING TO UPGRADE A NON SUPPORTED UNIT TYPE");
                    return;
                }
                UpgradeCard();
                break;
            default:
                break;
        }
    }

    private void OnUpgradeComplete(bool bSuccess, unitData unit)
    {
        upgradePopup.gameObject.SetActive(true);
        upgradePopup.Initialise(unit);
    }

    /// <summary>
    /// Sends the owned card record to the backend. The collection indexer requires the unit to be
    /// owned.
    /// </summary>
    private void UpgradeCard()
    {
        GlobalAppData.instance.GetBackendManager().UpgradeCard(GlobalAppData.instance.playerProfile.cardCollection[unit.uniqueID], OnCompleteUpgradeCallback, UpgradeError);
    }

    /// <summary>
    /// Shows the upgrade popup and refreshes the deck screen, the header and an XP award animated
    /// from the tile's position. In a scene without a UIManager, it refreshes the tutorial deck
    /// screen found by object name instead. Re-running Initialise with the select button's current
    /// state refreshes costs, level and stats while keeping selectability.
    /// </summary>
    private void OnCompleteUpgradeCallback(CardCollectionInfo card, int xpGained)
    {
        upgradePopup.Initialise(unit);

        if (UIManager.instance != null)
        {
            UIManager.instance.ReInitialiseDeckScreen();
            UIManager.instance.RefreshHeader();
            UIManager.instance.GiveHeaderXP(xpGained, unitIconHolder.transform.position);
        }
        else
        {
            TutorialUIManager tutorialUI = GameObject.Find("TutorialElements").GetComponent<TutorialUIManager>();
            if(tutorialUI != null)
            {
                tutorialUI.ReinitialiseDeckScreen();
            }
        }

        Initialise(unit, onSelectCallback, selectionButton.gameObject.activeSelf);
        
    }

    private void UpgradeError(string msg)
    {

    }
}
