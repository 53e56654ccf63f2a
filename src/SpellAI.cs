/*
 * Defines a spell-only AI that plays attack spells against enemy units, plus a record of the best
 * strike found. It has no periodic behaviour. It reacts when the enemy plays a card and when an
 * own base building starts shooting, is damaged or is aggroed. Each reaction lists the affordable
 * attack spells in hand and scores them, either against clusters of non-base enemy units or
 * against a given group. It plays the best one at its position only if its worthiness is above a
 * threshold.
 */
using System.Collections.Generic;
using UnityEngine;
using TrueSync;

/// <summary>
/// Stores information about a spell that is calculated to be useful.
/// </summary>
public class SpellStrike
{
    public UnitInformation unitInformation; //! The information about the unit that should be played.
    public Vector2 position; //! The position at which the unit should be played.
    /// <summary>
    /// Starts at 0 in FindSpellWithHighestValue and only grows, so a value of 0 means no strike was
    /// found.
    /// </summary>
    public float worthiness; //! How worthwhile this strike is.
}

/// <summary>
/// Only uses Spells / Special cards that target enemy units.
/// </summary>
public class SpellAI : PlayerAIBase
{
    public override void Setup(Player controlledPlayer)
    {
        base.Setup(controlledPlayer);
        // Runs after base.Setup because loading bot data writes to the controlled player assigned
        // there.
        SetupWithData("m_test");
    }

    public override void UpdateAIBehaviour()
    {
    }

    protected override void HandlePlayerUsedCard(Player player, UnitInformation unitInfo)
    {
        // PlayCard also reports this AI's own plays here; this check stops it from answering its
        // own spells.
        if(player == EnemyPlayer)
        {
            PlaceSpellWithMinWorthiness(1f);
        }
    }

    #region AI Events
    protected override void HandleOwnBaseBuildingStartsShooting(BaseBuildingInformation baseBuildingInfo)
    {
        UnitGroupInformation enemyUnitsInArea = baseBuildingInfo.EnemyUnitsTargettingThisBaseBuilding;
        // More than 3 means at least 4 attacking units.
        if(enemyUnitsInArea.UnitInformations.Count > 3) // Only use spell if they are attacking with a lot of units
        {
            PlaceSpellWithMinWorthinessOnGroup(1, enemyUnitsInArea);
        }
    }

    protected override void HandleOwnBaseBuildingDamaged(BaseBuildingInformation baseBuildingInfo)
    {
        PlaceSpellWithMinWorthiness(.3f, baseBuildingInfo.EnemyUnitsTargettingThisBaseBuilding);
    }

    protected override void HandleOwnBaseBuildingIsAggroedByUnit(BaseBuildingInformation baseBuildingInfo)
    {
        PlaceSpellWithMinWorthiness(.3f, baseBuildingInfo.EnemyUnitsTargettingThisBaseBuilding);
    }

    private void PlaceSpellWithMinWorthinessOnGroup(int minWorthiness, UnitGroupInformation unitGroup)
    {
        PlaceSpellWithMinWorthiness(minWorthiness, unitGroup);
    }
    private void PlaceSpellWithMinWorthiness(float minWorthiness, UnitGroupInformation entitiesAttacking = null)
    {
        SpellStrike selectedStrike = null;
        // FindSpellWithHighestValue always returns a strike. With no affordable attack spell its
        // worthiness stays 0, so the thresholds used here (1 and 0.3) lead to no play.
        List<UnitInformation> spells = GetPlayableCardUnitInfosOfType(UnitStatus.AttackSpell);
        if(entitiesAttacking == null)
        {
            selectedStrike = FindSpellWithHighestValue(spells);
        }
        else
        {
            selectedStrike = FindSpellWithHighestValueForGroup(spells, entitiesAttacking);
        }

        // If the strike is too worthless, do not do strike
        if(selectedStrike.worthiness > minWorthiness)
        {
            // Plays only when worthiness is strictly above the threshold: a worthiness of exactly
            // 1.0 against a threshold of 1 is not enough.
            PlayCard(selectedStrike.unitInformation, selectedStrike.position);
        }
    }

    private SpellStrike FindSpellWithHighestValueForGroup(List<UnitInformation> spells, UnitGroupInformation unitGroup)
    {
        return FindSpellWithHighestValue(spells, unitGroup);
    }

    private SpellStrike FindSpellWithHighestValue(List<UnitInformation> spells, UnitGroupInformation unitGroup = null)
    {
        SpellStrike spellStrike = new SpellStrike();
        spellStrike.worthiness = 0f;
        foreach(var spell in spells)
        {
            if(unitGroup == null)
            {
                List<Entity> enemyEntities = new List<Entity>();
                // Base buildings are left out, so clusters contain only the enemy's non-base
                // units. Clusters are formed with the spell's area damage radius.
                EnemyPlayer.OwnedEntities.ForEach(x => { if(!EnemyPlayer.BaseEntitites.Contains(x)) { enemyEntities.Add(x); } });
                List<Cluster> clusters = ClusterSystem.CalculateClustersForEntities(enemyEntities, spell.AreaDamageRadius);
                foreach(Cluster cluster in clusters)
                {
                    UnitGroupInformation enemyGroupFromCluster = GetUnitGroupFromCluster(cluster);
                    float spellWorthForGroup = GetSpellWorthForGroup(spell, enemyGroupFromCluster);
                    // The strict comparison keeps the first of several equally worthy spell and
                    // cluster pairs.
                    if(spellWorthForGroup > spellStrike.worthiness)
                    {
                        spellStrike.position = cluster.Centre;
                        spellStrike.unitInformation = spell;
                        spellStrike.worthiness = spellWorthForGroup;
                    }
                }
            }
            else
            { // Special case: We want a certain unit-group, so we dont have to look for large groups of enemies
                float spellWorthForGroup = GetSpellWorthForGroup(spell, unitGroup);
                if(spellWorthForGroup > spellStrike.worthiness)
                {
                    // Aimed at the centre of the given group's entities rather than at a cluster
                    // centre.
                    spellStrike.position = ClusterSystem.CalculateCenterOfEnties(unitGroup.EntitiesRepresenting);
                    spellStrike.unitInformation = spell;
                    spellStrike.worthiness = spellWorthForGroup;
                }
            }
        }
        return spellStrike;
    }

    protected float GetSpellWorthForGroup(UnitInformation spell, UnitGroupInformation unitGroupInfo)
    {
        float worth = 0f;
        if(spell.UniqueID == "ud_3_05")
        {
            foreach(var unitInfo in unitGroupInfo.UnitInformations)
            {
                // Each unit adds its damage fraction, held to 0..1, times its cost over the
                // spell's cost. For example, a spell whose damage meets the unit's max health, on
                // a unit costing 6 with the spell costing 3, adds 2.
                worth += Mathf.Clamp(spell.Damage / unitInfo.MaxHealth, 0, 1) * unitInfo.CostPerSingleUnit / spell.CostPerSingleUnit;
            }
        }
        else
        {
            foreach(var unitInfo in unitGroupInfo.UnitInformations)
            {
                worth += Mathf.Clamp(spell.Damage / unitInfo.MaxHealth, 0, 1) * unitInfo.CostPerSingleUnit / spell.CostPerSingleUnit;
            }
        }
        return worth;
    }

    private UnitGroupInformation GetUnitGroupFromCluster(Cluster cluster)
    {
        return new UnitGroupInformation(cluster.EntitiesInCluster);
    }

    protected override void HandleUnitEnteredAreaAtPos(UnitInformation newUnitInfo, AreaPosition pos)
    {
    }

    protected override void HandleGameTimeChanged(float newGameTime)
    {
    }
    #endregion

}
