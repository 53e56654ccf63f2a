// Tests of the match rules that rest on the game's enums, interfaces and data rows: stat mods, the level
// curves of the weapon effect rows, the match conditions and the weapon target filter.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// These tests build the stat system alone and reset no Engine state.
/// </summary>
public class StatModRulesTests
{
    /// <summary>
    /// Every mod is a permanent MoveSpeed mod on Self; only the value and the way it acts vary.
    /// </summary>
    static StatModDefinition Mod(float value, StatModInfluenceType influence)
    {
        return new StatModDefinition
        {
            StatName = "MoveSpeed", Value = value, Type = StatModType.Permanent,
            InfluenceType = influence, InfluenceTarget = InfluenceTarget.Self
        };
    }

    [Fact]
    public void AdditionalModsAreSummedBeforeMultipliersWhateverTheOrderTheyCameIn()
    {
        var system = new StatModSystem();
        var origin = OriginDefinition.GetStandardUndefinedOrigin();

        system.AddStatMod(Mod(1.5f, StatModInfluenceType.Multiplicative), origin);
        system.AddStatMod(Mod(3f, StatModInfluenceType.Additional), origin);
        system.AddStatMod(Mod(2f, StatModInfluenceType.Additional), origin);

        // (3 + 2) × 1.5 = 7.5, even though the multiplier was added first; the check is to 4
        // decimal places.
        Assert.Equal(7.5f, system.GetStatValue("MoveSpeed"), 4);
    }

    [Fact]
    public void ReplaceSwapsTheNewestAdditionalModAndRemoveTakesTheMatchingOne()
    {
        var system = new StatModSystem();
        var origin = OriginDefinition.GetStandardUndefinedOrigin();
        var changes = new List<float>();
        var expired = new List<string>();
        system.OnStatModValueChanged += (name, value) => changes.Add(value);
        system.OnStatModExpired += expired.Add;

        system.AddStatMod(Mod(3f, StatModInfluenceType.Additional), origin);
        system.AddStatMod(Mod(5f, StatModInfluenceType.Additional), origin);
        // Replace swaps out the 5, the newest additional mod, for the 10.
        system.OverrideStatMod(Mod(10f, StatModInfluenceType.Additional), origin, StatModOverrideType.Replace);
        Assert.Equal(13f, system.GetStatValue("MoveSpeed"));

        // A new definition with the same values removes the 3, so removal matches by value and
        // does not need the instance that was added.
        system.RemoveStatMod(Mod(3f, StatModInfluenceType.Additional));
        Assert.Equal(10f, system.GetStatValue("MoveSpeed"));
        // The events run as follows: adding 3 gives 3, adding 5 gives 8, the replace drops the 5
        // (giving 3) and then adds the 10 (giving 13), and removing the 3 leaves 10.
        Assert.Equal(new List<float> { 3f, 8f, 3f, 13f, 10f }, changes);
        // An expiry event is raised for the 5 dropped by the replace and for the removed 3.
        Assert.Equal(new List<string> { "MoveSpeed", "MoveSpeed" }, expired);
    }

    [Fact]
    public void AModOfTypeNoneIsIgnored()
    {
        var system = new StatModSystem();
        var none = Mod(4f, StatModInfluenceType.Additional);
        // The type is set to None after the helper has made the mod permanent.
        none.Type = StatModType.None;

        system.AddStatMod(none, OriginDefinition.GetStandardUndefinedOrigin());

        // The stat is not registered at all, rather than being held at zero.
        Assert.False(system.HasStat("MoveSpeed"));
    }
}

/// <summary>
/// The constructor resets Engine's static state, so this class must not run alongside other classes
/// of the Engine collection.
/// </summary>
[Collection("Engine")]
public class EngineRulesTests
{
    public EngineRulesTests()
    {
        Engine.Reset();
        Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "rules-tests-" + Guid.NewGuid().ToString("N"));
    }

    [Fact]
    public void ATimedModExpiresOnceItsDurationHasPassed()
    {
        var system = new StatModSystem();
        var expired = new List<string>();
        system.OnStatModExpired += expired.Add;
        system.AddStatMod(StatModDefinition.GetTimedModWithName("Stun", 1f, 0.05f, StatModInfluenceType.Additional),
            OriginDefinition.GetStandardUndefinedOrigin());

        // The system does not update itself: the test calls Update after each engine frame.
        Engine.Frame();
        system.Update();
        Assert.True(system.HasStat("Stun"));

        Engine.Frame();
        system.Update();
        // After a second frame the mod is gone, and its name is reported once.
        Assert.False(system.HasStat("Stun"));
        Assert.Equal(new List<string> { "Stun" }, expired);
    }

    [Fact]
    public void DamageAndHealShownForTheLocalPlayerFollowTheCardLevelOnTheRoundedPowerCurve()
    {
        // The damage and heal lookups below read units, weapons and the profile from this
        // GlobalAppData.
        var app = new GameObject("GlobalAppData").AddComponent<GlobalAppData>();
        var unit = new unitData { uniqueID = "ud_1_01", attacks = "ad_1_01" };
        var healer = new unitData { uniqueID = "ud_2_01", attacks = "ad_2_01" };
        app.units = new List<unitData> { unit, healer };
        app.weaponsDictionary = new Dictionary<string, attackData>
        {
            { "ad_1_01", new attackData { uniqueID = "ad_1_01", actionDataID = "dd_1_01" } },
            { "ad_2_01", new attackData { uniqueID = "ad_2_01", actionDataID = "hd_2_01" } }
        };
        app.playerProfile = new ProfileData
        {
            cardCollection = new Dictionary<string, CardCollectionInfo>
            {
                { "ud_1_01", CardCollectionInfo.CreateWithValues("ud_1_01", 4, 1) }
            }
        };
        var damage = new damageData { uniqueID = "dd_1_01", damage = 50, towerDamage = 100 };
        var heal = new healData { uniqueID = "hd_2_01", heal = 100 };

        // 50 at level 4: 50 * 1.1^3 = 66.55, rounded to 67; the healer's card is not owned, so level 1.
        Assert.Equal(67, damage.TotalDamageForLocalPlayer());
        // 100 × 1.1³ = 133.1, rounded to 133.
        Assert.Equal(133, damage.TotalTowerDamageForLocalPlayer());
        Assert.Equal(100, heal.TotalHealForLocalPlayer());
        // At level 3, 100 × 1.1² = 121.
        Assert.Equal(121, heal.TotalHeal(3));
    }

    class ScoringAI : EntireAI
    {
        /// <summary>
        /// The subclass exposes the AI's spell scoring so the test can call it directly.
        /// </summary>
        public float Worth(UnitInformation spell, UnitGroupInformation group) { return GetSpellWorthForGroup(spell, group); }
    }

    static unitData Unit(string id, string entityType, string unitType, int cost, int count, int maxHealth, string attacks = null)
    {
        return new unitData
        {
            uniqueID = id, entityType = entityType, unitType = unitType, cardType = "Normal", weaponTargetType = "EnemyUnits",
            cost = cost, count = count, maxHealth = maxHealth, attacks = attacks
        };
    }

    [Fact]
    public void TheAIScoresASpellByTheShareOfHealthItTakesTimesTheCostOfEachUnitHit()
    {
        var app = new GameObject("GlobalAppData").AddComponent<GlobalAppData>();
        var units = new List<unitData>
        {
            Unit("ud_1_03", "Healthpoints", "Ground", 4, 1, 100),
            Unit("ud_2_01", "Healthpoints", "Air", 6, 2, 50),
            Unit("ud_3_02", "Spell", "Ground", 2, 1, 1, "ad_3_02"),
            Unit("ud_3_03", "Spell", "Ground", 2, 1, 1, "ad_3_02")
        };
        app.unitsDictionary = new Dictionary<string, unitData>();
        units.ForEach(x => app.unitsDictionary.Add(x.uniqueID, x));
        app.weaponsDictionary = new Dictionary<string, attackData>
        {
            { "ad_3_02", new attackData { uniqueID = "ad_3_02", actionDataID = "dd_3_02", attackTypes = "None",
                targetFilterType = "AllowOnly", playerSideFilter = "Player1:Player2" } }
        };
        var fire = new damageData { uniqueID = "dd_3_02", damage = 50 };
        app.attacksDictionary = new Dictionary<string, damageData> { { "dd_3_02", fire } };
        // The same damage row is registered both as an attack and as a weapon effect.
        app.weaponEffectsDictionary = new Dictionary<string, weaponEffectData> { { "dd_3_02", fire } };
        var targets = new UnitGroupInformation(new List<string> { "ud_1_03", "ud_2_01" }, 1);
        var ai = new ScoringAI();

        // Ground unit: 50 of 100 health, cost 4, for a spell of cost 2: 0.5 * 4 / 2 = 1. The flyer (cost 6 for
        // two units, so 3 each, all 50 health taken) adds 1 * 3 / 2 = 1.5, except for ud_3_02, which spares air units.
        Assert.Equal(1f, ai.Worth(new UnitInformation("ud_3_02", 1), targets), 4);
        Assert.Equal(2.5f, ai.Worth(new UnitInformation("ud_3_03", 1), targets), 4);
    }

    [Fact]
    public void TheTargetFilterAllowsOnlyOrExcludesTheListedEntityIds()
    {
        var entity = new GameObject("Unit").AddComponent<Entity>();
        entity.EntityId = "ud_1_01";
        var config = new WeaponConfig { TargetFilter = new List<string> { "ud_1_01" } };

        config.TargetFilterType = TargetFilterType.AllowOnly;
        Assert.True(WeaponConfig.GetIsAllowedFilterTarget(config, entity));

        config.TargetFilterType = TargetFilterType.Exclude;
        Assert.False(WeaponConfig.GetIsAllowedFilterTarget(config, entity));

        config.TargetFilter = null;
        // With the filter null, the Exclude type no longer keeps the entity out.
        Assert.True(WeaponConfig.GetIsAllowedFilterTarget(config, entity));
    }
}

public class MatchConditionRulesTests
{
    static MatchConditionDefinition Cond(MatchConditionType type, int refValue = 0)
    {
        // Only the first reference value is set; the count conditions below compare against it.
        return new MatchConditionDefinition { ConditionType = type, ReferenceValue1 = refValue };
    }

    [Fact]
    public void ADestroyedBaseWinsAtOnceAndMoreDestroyedBunkersWinInOvertime()
    {
        var player1 = new Player();
        var player2 = new Player();
        var match = new MatchDefinition
        {
            ImmediateWinConditionSelection = Cond(MatchConditionType.PlayerBaseDestroyed),
            OvertimeWinConditionSelection = Cond(MatchConditionType.PlayerHasMoreBunkers),
            GoToOvertimeConditionSelection = Cond(MatchConditionType.PlayersEqualAmountOfBunkers)
        };
        int immediate = 0, overtime = 0;
        match.OnImmediateWinConditionFullfilled += () => immediate++;
        match.OnOvertimeWinConditionFullfilled += () => overtime++;
        match.Setup(player1, player2);
        // Both players start with no bunkers destroyed, so the counts are equal and the overtime
        // condition already holds after Setup.
        Assert.True(match.GoToOvertimeConditionFullfilled);

        player1.DestroyedBaseTowersCnt = 1;
        // The test raises the player's handler by hand after setting the count that the conditions
        // read.
        player1.OnBaseTowerDestroyed(PlayerSlot.Player1, 1f);
        Assert.Equal(0, immediate);
        // A player with more bunkers fulfils the overtime win, but not the immediate one.
        Assert.Equal(1, overtime);
        Assert.False(match.GoToOvertimeConditionFullfilled);

        player2.BaseDestroyed = true;
        player2.OnBaseDestroyed(PlayerSlot.Player2);
        Assert.Equal(1, immediate);
    }

    [Fact]
    public void ConqueredTowerConditionsCountExactlyOrBelowTheReferenceValue()
    {
        var player1 = new Player { OwnedNeutralBuildingsCnt = 3 };
        var player2 = new Player { OwnedNeutralBuildingsCnt = 1 };
        var match = new MatchDefinition
        {
            ImmediateWinConditionSelection = Cond(MatchConditionType.PlayerOwnsAmountOfConqueredTowers, 2),
            OvertimeWinConditionSelection = Cond(MatchConditionType.BothPlayersLessThanAmountConqueredTowers, 3),
            GoToOvertimeConditionSelection = Cond(MatchConditionType.Never)
        };
        match.Setup(player1, player2);

        // The immediate condition needs exactly 2 and player 1 has 3; the overtime condition needs
        // both players below 3, and 3 is not below it.
        Assert.False(match.ImmediateWinConditionFullfilled);
        Assert.False(match.OvertimeWinConditionFullfilled);

        player1.OwnedNeutralBuildingsCnt = 2;
        // Player 1 now has exactly 2, and both 2 and 1 are below 3; the conditions read the
        // current counts with no event raised.
        Assert.True(match.ImmediateWinConditionFullfilled);
        Assert.True(match.OvertimeWinConditionFullfilled);
        Assert.False(match.GoToOvertimeConditionFullfilled);
    }

    [Fact]
    public void AnUnknownConditionTypeIsRefusedAtSetup()
    {
        var match = new MatchDefinition
        {
            ImmediateWinConditionSelection = Cond((MatchConditionType)99),
            OvertimeWinConditionSelection = Cond(MatchConditionType.Always),
            GoToOvertimeConditionSelection = Cond(MatchConditionType.Always)
        };

        // 99 is not a defined condition type; Assert.Throws requires the base Exception type
        // itself, not a subclass.
        Assert.Throws<Exception>(() => match.Setup(new Player(), new Player()));
    }
}
