/*
 * Renders one card tile for a unit or a commander and reports clicks back to whoever set it up.
 * One of the Initialise variants must run first. Each one fills the unit or commander field and
 * the click callback, then sets the icon, cost badge, level label, rarity animator, arena-lock
 * text and upgrade progress from the global app data and the player profile. OnClick later hands
 * the stored unit and index, or the commander ID, to the stored callbacks. Most optional widgets
 * are null-checked, so a prefab may leave them unassigned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CardHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject costDisplay;
    [SerializeField]
    private Text costTF;
    [SerializeField]
    protected Image iconHolder;
    [SerializeField]
    private Animator selectAnimator;
    [SerializeField]
    protected Text arenaLockTF;
    [SerializeField]
    private GameObject levelDisplay;
    [SerializeField]
    protected Text levelTF;
    [SerializeField]
    private CardUpgradeDisplay upgradeDisplay;

    private unitData unit;
    protected CommanderData commander;
    private Action<unitData, int> onClickCallback;
    protected Action<string> commanderCallback;

    [SerializeField]
    private LocalisationEntry unlockArenaLocalisation;
    [SerializeField]
    private LocalisationEntry levelLocalisation;
    [SerializeField]
    private int index = -1;

    /// <summary>
    /// The callback is stored before delegating, so the blank fallback and the locked-card branch
    /// in Initialise(unitData) can see it.
    /// </summary>
    public void Initialise(unitData data, Action<unitData, int> callback)
    {
        onClickCallback = callback;
        Initialise(data);
    }

    /// <summary>
    /// Shows a card at a fixed level without consulting the player's collection. Cost, icon and
    /// rarity come straight from the data, and the upgrade bar stays hidden. unit must be set
    /// before UpdateLevelDisplay runs, because that method hides the label while unit is null.
    /// </summary>
    public void InitialiseForOpponent(unitData data, int level, Action<unitData, int> callback)
    {
        unit = data;
        onClickCallback = callback;
        index = level;
        SetIcon(unit.uniqueID, Color.white);
        UpdateLevelDisplay(level);
        if (costDisplay != null)
        {
            // Zero-cost units get no cost badge.
            costDisplay.gameObject.SetActive(unit.cost > 0);
            costTF.text = unit.cost.ToString();
        }
        if (upgradeDisplay != null)
        {
            upgradeDisplay.InitialiseBlank();
        }
        if (selectAnimator != null)
        {
            selectAnimator.SetInteger("rarityTrigger", unit.rarity);
        }
        if (arenaLockTF != null)
        {
            arenaLockTF.text = string.Empty;
        }
    }

    /// <summary>
    /// Empty slot: a placeholder icon, rarity 0, and no level, cost or upgrade bar. Clearing unit
    /// first makes UpdateLevelDisplay hide the level label and makes OnClick pass null.
    /// </summary>
    public void InitialiseBlank(Action<unitData, int> callback = null)
    {
        onClickCallback = callback;
        unit = null;
        SetIcon("ud_0_00", Color.white);
        if (selectAnimator != null)
        {
            selectAnimator.SetInteger("rarityTrigger", 0);
        }
        UpdateLevelDisplay(-1);
        if (costDisplay != null)
        {
            costDisplay.SetActive(false);
        }
        if (upgradeDisplay != null)
        {
            upgradeDisplay.InitialiseBlank();
        }
    }

    /// <summary>
    /// Card setup against the player's own collection. A null unit or an empty ID falls back to a
    /// blank slot that keeps the current callback.
    /// </summary>
    public void Initialise(unitData unit)
    {
        this.unit = unit;
        if (this.unit == null || string.IsNullOrEmpty(this.unit.uniqueID))
        {
            InitialiseBlank(onClickCallback);
            return;
        }

        // Heroes show the hero level from the player level info. For other units, -1 tells
        // UpdateLevelDisplay to read the level from the owned card, if there is one.
        if (unit.cardType.Equals("Hero"))
        {
            UpdateLevelDisplay(GlobalAppData.instance.GetPlayerLevelInfo().herounitLevel);
        }
        else
        {
            UpdateLevelDisplay(-1);
        }

        // Owned card: full-colour icon, cost, upgrade progress and rarity animation, with no lock
        // text.
        if (GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(unit.uniqueID))
        {
            SetIcon(unit.uniqueID, Color.white);
            if (costDisplay != null)
            {
                costDisplay.gameObject.SetActive(unit.cost > 0);
                costTF.text = unit.cost.ToString();
            }
            if (upgradeDisplay != null)
            {
                upgradeDisplay.Initialise(unit.uniqueID);
            }
            if (selectAnimator != null)
            {
                selectAnimator.SetInteger("rarityTrigger", unit.rarity);
            }
            if (arenaLockTF != null)
            {
                arenaLockTF.text = string.Empty;
            }
        }
        else
        {
            // Unowned card. Without a click callback the icon stays white and no lock text is set.
            // With a callback, non-hero cards (rarity other than -1) are greyed.
            if (onClickCallback == null)
            {
                SetIcon(unit.uniqueID, Color.white);
            }
            else
            {
                SetIcon(unit.uniqueID, unit.rarity == -1 ? Color.white : Color.grey);
                if (arenaLockTF != null)
                {
                    int arenaLevel = GlobalAppData.instance.getArenaLevel();
                    // Inactive coming-soon units show the coming-soon text. Otherwise the text is
                    // empty once the player's arena level reaches the unit's arena. For example,
                    // arena level 2 and unit.arena 4 gives the unlock label followed by " 4".
                    if (unit.bComingSoon && !unit.bActive)
                    {
                        arenaLockTF.text = StringUtility.GetLocalizedString("comingSoon");
                    }
                    else
                    {
                        arenaLockTF.text = arenaLevel >= unit.arena ? string.Empty : unlockArenaLocalisation.localisedString + " " + unit.arena.ToString();
                    }
                }
            }

            if (costDisplay != null)
            {
                costDisplay.gameObject.SetActive(false);
            }

            // Negative rarity still has the upgrade display initialised; other unowned cards hide
            // it.
            if (unit.rarity < 0)
            {
                if (upgradeDisplay != null)
                {
                    upgradeDisplay.Initialise(unit.uniqueID);
                }
            }
            else if (upgradeDisplay != null)
            {
                upgradeDisplay.InitialiseBlank();
            }
        }
    }

    /// <summary>
    /// Commander cards show only the icon. The whole tile is deactivated when the commander's
    /// bActive flag is false.
    /// </summary>
    public void Initialise(CommanderData data, Action<string> callback)
    {
        commander = data;
        commanderCallback = callback;
        SetIcon(data.uniqueID, Color.white);
        if (costDisplay != null)
        {
            costDisplay.SetActive(false);
        }
        if (upgradeDisplay != null)
        {
            upgradeDisplay.gameObject.SetActive(false);
        }
        gameObject.SetActive(commander.bActive);
    }

    /// <summary>
    /// Re-enables the icon each time and applies the tint: white shows the art unchanged, grey dims
    /// it.
    /// </summary>
    private void SetIcon(string id, Color colour)
    {
        if (iconHolder != null)
        {
            iconHolder.gameObject.SetActive(true);
            iconHolder.sprite = GlobalAppData.instance.GetUnitIcon(id, false);
            iconHolder.color = colour;
        }
    }

    /// <summary>
    /// The label is hidden first, so every early return leaves it hidden. Any level other than -1
    /// is shown as given, e.g. 5 shows the level label followed by " 5". With -1 the method shows
    /// the owned card's level, or clears the label when the unit isn't owned.
    /// </summary>
    private void UpdateLevelDisplay(int level = -1)
    {
        if (levelDisplay == null)
        {
            return;
        }

        levelDisplay.SetActive(false);
        if (unit == null)
        {
            return;
        }

        if (level != -1)
        {
            levelDisplay.SetActive(true);
            levelTF.text = levelLocalisation.localisedString + " " + level.ToString();
        }
        else
        {
            ProfileData player = GlobalAppData.instance.playerProfile;
            if (player.cardCollection.ContainsKey(unit.uniqueID))
            {
                CardCollectionInfo card = player.cardCollection[unit.uniqueID];
                level = card.level;
                if (levelTF != null)
                {
                    levelDisplay.SetActive(true);
                    levelTF.text = levelLocalisation.localisedString + " " + level.ToString();
                }
            }
            else
            {
                levelDisplay.SetActive(false);
                levelTF.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Fires each callback that is set: the unit callback with the stored unit and index first,
    /// then the commander callback with the commander's ID.
    /// </summary>
    public void OnClick()
    {
        if (onClickCallback != null)
        {
            onClickCallback(unit, index);
        }
        if (commanderCallback != null)
        {
            commanderCallback(commander.uniqueID);
        }
    }
}
