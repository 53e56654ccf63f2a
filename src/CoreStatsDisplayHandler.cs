/*
 * Fills six stat elements for a unit in three modes: the local player's view, an opponent's view
 * at a given level, and an upgrade view. The upgrade view gives each level-dependent stat both a
 * previous and a current value. Health and spawn level depend on level, while deploy time,
 * lifetime, speed and count are shown as stored. Each entry point first replaces one specific unit
 * id with the unit named by its spawnUnitId, so that unit's stats come from the unit it spawns.
 */
using UnityEngine;

public class CoreStatsDisplayHandler : MonoBehaviour
{
    [SerializeField]
    StatDisplayElement healthStat;
    [SerializeField]
    StatDisplayElement deployTimeStat;
    [SerializeField]
    StatDisplayElement lifeTimeStat;
    [SerializeField]
    StatDisplayElement speedStat;  
    [SerializeField]
    StatDisplayElement countStat;
    [SerializeField]
    StatDisplayElement spawnLevelStat;

    public void Initialise(unitData unit)
    {
        if(unit == null)
        {
            Debug.LogWarning("UNIT IS NULL CANNOT INITIALISE CORE STAT DISPLAY");
            return;
        }
        // For this one id, all stats are read from the spawned unit instead; the lookup throws if
        // spawnUnitId is not in unitsDictionary.
        if (unit.uniqueID == "ud_3_08")
        {
            unit = GlobalAppData.instance.unitsDictionary[unit.spawnUnitId];
        }

        // Owned cards use the local player's level-adjusted totals and unowned cards use level-1
        // totals. A negative rarity skips scaling in both cases and shows the base maxHealth and
        // spawnLevel.
        if (GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(unit.uniqueID))
        {
            healthStat.Initialise(unit.rarity < 0 ? unit.maxHealth : unit.TotalMaxHealthForLocalPlayer);
            spawnLevelStat.Initialise(unit.rarity < 0 ? unit.spawnLevel : unit.TotalSpanwLevelForLocalPlayer);
        }
        else
        {
            healthStat.Initialise(unit.rarity < 0 ? unit.maxHealth : unit.TotalMaxHealth(1));
            spawnLevelStat.Initialise(unit.rarity < 0 ? unit.spawnLevel : unit.TotalSpawnLevel(1));
        }
        deployTimeStat.Initialise(unit.deployTime);
        lifeTimeStat.Initialise(unit.lifetime);
        speedStat.Initialise(unit.moveSpeed);
        countStat.Initialise(unit.count);
        
    }

    /// <summary>
    /// Scales health and spawn level by the given level for every rarity, unlike Initialise, which
    /// checks rarity and ownership.
    /// </summary>
    public void InitialiseForOpponent(unitData unit, int level)
    {
        if (unit.uniqueID == "ud_3_08")
        {
            unit = GlobalAppData.instance.unitsDictionary[unit.spawnUnitId];
        }
        healthStat.Initialise(unit.TotalMaxHealth(level));
        deployTimeStat.Initialise(unit.deployTime);
        lifeTimeStat.Initialise(unit.lifetime);
        speedStat.Initialise(unit.moveSpeed);
        countStat.Initialise(unit.count);
        spawnLevelStat.Initialise(unit.TotalSpawnLevel(level));
    }

    public void InitialiseAndShowUpgradeInfo(unitData unit, int level = -1, bool bAnimate = true)
    {
        if (unit.uniqueID == "ud_3_08")
        {
            unit = GlobalAppData.instance.unitsDictionary[unit.spawnUnitId];
        }

        // With the default -1, the level comes from the local player's card collection, which
        // throws if the card is not owned. For example, owned level 5 compares level-4 stats
        // against level-5 stats.
        int level_current = (level == -1) ? GlobalAppData.instance.playerProfile.cardCollection[unit.uniqueID].level : level;
        int level_prev = level_current - 1;

        // Passes level_current, so with the default -1 the current stats use the owned level.
        int health_current = unit.TotalMaxHealth(level_current);
        int health_prev = unit.TotalMaxHealth(level_prev);
        // The element gets the previous value first and the current value second, together with
        // bAnimate.
        healthStat.Initialise(health_prev, health_current, bAnimate);

        deployTimeStat.Initialise(unit.deployTime);
        lifeTimeStat.Initialise(unit.lifetime);
        speedStat.Initialise(unit.moveSpeed);
        countStat.Initialise(unit.count);

        int spawnLevel_current = unit.TotalSpawnLevel(level_current);
        int spawnLevel_prev = unit.TotalSpawnLevel(level_prev);
        spawnLevelStat.Initialise(spawnLevel_prev, spawnLevel_current, bAnimate);
    }
}
