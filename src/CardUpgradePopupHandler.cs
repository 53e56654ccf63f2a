/*
 * Shows the result of a card upgrade: the card tile, the name, the new level, and core stats and
 * weapons with upgrade comparisons at the new level.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardUpgradePopupHandler : MonoBehaviour {
    [SerializeField]
    private CardHandler unitCard;
    [SerializeField]
    private Text unitName;
    [SerializeField]
    private CoreStatsDisplayHandler coreStats;
    [SerializeField]
    private WeaponDisplayElement[] weaponDisplayElements;
    [SerializeField]
    private UpgradePopupLevelDisplay levelDisplay;
    /// <summary>
    /// The unit must be in the player's collection. Upgrade info is requested with the level minus
    /// one, e.g. 3 for a card now at level 4. Its card cost goes to the level display together with
    /// the new level.
    /// </summary>
    public void Initialise(unitData unit)
    {
        gameObject.SetActive(true);
        unitCard.Initialise(unit);
        unitName.text = StringUtility.GetLocalizedString(unit.uniqueID + "_name");
        int level = GlobalAppData.instance.playerProfile.cardCollection[unit.uniqueID].level;
        UpgradeInformation running = GlobalAppData.instance.GetUpgradeInfo(unit.uniqueID, level - 1);
        levelDisplay.Initialise(level, running.upgInfo.cardCost, null);
        coreStats.InitialiseAndShowUpgradeInfo(unit, level, true);

        foreach (WeaponDisplayElement element in weaponDisplayElements) { element.gameObject.SetActive(false); }
        // As in the info popup, the unit with ID ud_3_08 shows the weapons of its spawned unit.
        // attacks holds colon-separated weapon IDs, one display element each.
        if (unit.uniqueID == "ud_3_08")
        {
            unit = GlobalAppData.instance.unitsDictionary[unit.spawnUnitId];
        }
        if (!string.IsNullOrEmpty(unit.attacks))
        {
            char[] splitter = new char[1] { ':' };
            string[] weaponIDs = unit.attacks.Split(splitter);
            for (int i = 0; i < weaponIDs.Length; i++)
            {
                attackData currentWeapon = GlobalAppData.instance.weaponsDictionary[weaponIDs[i]];
                IUniqueId currentWeaponEffect = GlobalAppData.instance.weaponEffectsDictionary[currentWeapon.actionDataID];
                weaponDisplayElements[i].gameObject.SetActive(true);
                float lifetime = unit.entityType == "Spell" ? unit.lifetime : 0;
                weaponDisplayElements[i].InitialiseAndShowUpgrades(currentWeaponEffect, currentWeapon, level, true, lifetime);
            }
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
