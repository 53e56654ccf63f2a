// Tests of the unit kinds in a campaign match as the program builds it, one per behaviour family: spawners, drops,
// area spells, shield/aura/stat mods, the energy maker and the commanders' hero mechanics.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs the tests of one collection one after another, which these tests need because the
/// constructor resets the shared static Engine that every test drives.
/// </summary>
[Collection("Engine")]
public class UnitKindTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts from a reset engine with all
    /// scenes registered and single-player mode on.
    /// </summary>
    public UnitKindTests()
    {
        Engine.Reset();
        Scenes.RegisterAll();
        GameManager.IsSinglePlayer = true;
    }

    /// <summary>The mission's match under way, the AI's cards held back.</summary>
    static Level Match(string heroId = "cd_0_001", string missionId = "mis_1_1")
    {
        Level level = MatchTests.StartMission(MatchTests.StartGame(heroId), missionId);
        // Without this, the AI could deploy units of its own and change the counts, health and
        // energy that the tests assert.
        level.Player2.AI.Enabled = false;
        return level;
    }

    static Entity Spawn(Level level, string unitId, PlayerSlot slot, float x, float y)
    {
        // Places exactly one unit of the given id at depth 0 and returns it, so tests can read its
        // model or transform later.
        return level.AddEntitiesForPlayerAtPos(unitId, slot, new Vector3(x, y, 0f), 1);
    }

    static int Count(Player player, string unitId)
    {
        // Skips null and destroyed entries, because dead units can still sit in OwnedEntities and
        // would otherwise be counted.
        return player.OwnedEntities.Count(e => e != null && !e.Model.IsDestroyed && e.EntityId == unitId);
    }

    [Fact]
    public void BarracksSpawnsItsTroopersOnDeployAndEachIntervalAndTheCarrierLaunchesDronesAtAnEnemy()
    {
        Level level = Match();
        Spawn(level, "ud_2_05", PlayerSlot.Player1, -4.5f, -8f);
        Engine.RunFrames(45);
        // 45 frames after deploy, exactly one ud_1_08 exists, so the first one comes with the
        // deploy itself.
        Assert.Equal(1, Count(level.Player1, "ud_1_08"));
        Engine.RunFrames(30 * 6);
        // After 30 * 6 more frames there are two, so a second one comes once the interval has
        // passed.
        Assert.Equal(2, Count(level.Player1, "ud_1_08"));

        // The carrier's drones fly from the hangar door to their slots by its target and hit it.
        Entity carrier = Spawn(level, "ud_2_01", PlayerSlot.Player1, 4.5f, -8f);
        Engine.RunFrames(45);
        Entity tank = Spawn(level, "ud_2", PlayerSlot.Player2, 4.5f, -4f);
        int droneHits = 0;
        // The handler counts only shots from ud_1_07 at this one tank, so hits from any other
        // shooter don't count.
        level.Player1.OnUnitShooting += (shooter, target, damage, weapon) => { if (shooter.EntityId == "ud_1_07" && target == tank) droneHits++; };
        Engine.RunFrames(90);
        Assert.True(Count(level.Player1, "ud_1_07") >= 1);
        Vector3 door = carrier.transform.Find("HangarDoor").position;
        // A drone more than 1.5 from the HangarDoor child shows it has flown off from the door,
        // not just spawned there.
        Assert.Contains(level.Player1.OwnedEntities, e => e.EntityId == "ud_1_07" && Vector3.Distance(e.transform.position, door) > 1.5f);
        Assert.True(droneHits > 0);
    }

    [Fact]
    public void DropPodsLandAndReleaseTheirTroopersAndTheDroppedMechStandsWhereItLanded()
    {
        Level level = Match();
        Entity pods = Spawn(level, "ud_3_08", PlayerSlot.Player1, -4.5f, 2f);
        Engine.RunFrames(45);
        Assert.Equal(3, Count(level.Player1, "ud_1_08"));
        // The pods were spawned at y 2, so every released trooper standing above y 1 means they
        // came out where the pods landed.
        Assert.All(level.Player1.OwnedEntities.Where(e => e.EntityId == "ud_1_08"), e => Assert.True(e.transform.position.y > 1f));
        Engine.RunFrames(30 * 3);
        // Passes if the reference is null or the model reports the pods destroyed.
        Assert.True(pods == null || pods.Model.IsDestroyed);

        Entity drop = Spawn(level, "ud_3_07", PlayerSlot.Player1, 4.5f, -3f);
        Engine.RunFrames(5);
        // Single throws unless exactly one ud_1_04 exists, so the drop must release one mech.
        Entity mech = level.Player1.OwnedEntities.Single(e => e.EntityId == "ud_1_04");
        // The last argument is a decimal precision, so the mech's y must round to -3 at one
        // decimal: it stands where the drop landed.
        Assert.Equal(-3f, mech.transform.position.y, 1);
        Assert.True(drop == null || drop.Model.IsDestroyed);
        Engine.RunFrames(30 * 8);
        // After 30 * 8 frames the mech's y is above 0, up from -3, so it has left its landing
        // spot.
        Assert.True(mech.transform.position.y > 0f);
    }

    /// <summary>The player's energy emptied and its regeneration stopped, so only what a unit gives counts.</summary>
    static void NoEnergy(Player player)
    {
        // Subtracting the current amount brings the energy to exactly zero.
        player.AdjustEnergyPoints(-player.CurrentEnergyPoints);
        // A permanent multiplicative mod of 0 on EnergyGenerationSpeed scales any generation to
        // nothing.
        player.AddStatMod(new StatModDefinition { StatName = "EnergyGenerationSpeed", Value = 0f, Type = StatModType.Permanent, InfluenceType = StatModInfluenceType.Multiplicative, InfluenceTarget = InfluenceTarget.Player }, OriginDefinition.GetStandardUndefinedOrigin());
    }

    /// <summary>
    /// A missing or destroyed entity counts as hurt, so a unit killed outright still passes.
    /// </summary>
    static bool Hurt(Entity e) { return e == null || e.Model.IsDestroyed || e.Model.CurrentHealth < e.Model.MaxHealth; }

    [Fact]
    public void NukeAndBlackHoleHitTheirAreaAfterTheirDelayAndPhosphorBurnsGroundUnitsOnly()
    {
        Level level = Match();
        Entity nuked = Spawn(level, "ud_2", PlayerSlot.Player2, -4.5f, 3f);
        Entity held = Spawn(level, "ud_2", PlayerSlot.Player2, 4.5f, 3f);
        // The three targets sit where the three spells land: -4.5 and 4.5 at y 3, and 0 at y 6.5.
        Entity tank = Spawn(level, "ud_2", PlayerSlot.Player2, 0f, 6.5f);
        Engine.RunFrames(30);

        // ud_3 sits at 6.2, the same spot where ud_3_02 lands, 0.3 from the tank, so both are
        // inside its area.
        Entity drone = Spawn(level, "ud_3", PlayerSlot.Player2, 0f, 6.2f);
        Spawn(level, "ud_3_01", PlayerSlot.Player1, -4.5f, 3f);
        Spawn(level, "ud_3_03", PlayerSlot.Player1, 4.5f, 3f);
        Spawn(level, "ud_3_02", PlayerSlot.Player1, 0f, 6.2f);
        Engine.RunFrames(40);
        // 40 frames after casting, ud_3_01 has not hurt its target yet, while ud_3_03 has already
        // stunned its own.
        Assert.False(Hurt(nuked));
        Assert.True(held.Model.IsStunned);
        Assert.True(Hurt(tank));
        // ud_3_02 hurt the tank but left ud_3 at full health.
        Assert.Equal(drone.Model.MaxHealth, drone.Model.CurrentHealth);
        Engine.RunFrames(40);
        Assert.True(Hurt(nuked));
        // By 80 frames, both delayed spells have hit.
        Assert.True(Hurt(held));
    }

    [Fact]
    public void ShieldTakesTheShotsAimedThroughItWardenSpeedsItsUnitsWhileItStandsAndTheSurgeGivesEnergy()
    {
        Level level = Match();
        Entity bunker = level.Player1.BaseEntitites.Find(e => e.EntityId == "ud_0_02");
        Vector3 at = bunker.transform.position;
        Spawn(level, "ud_4", PlayerSlot.Player2, at.x, at.y + 4.5f);
        // An ud_4 4.5 above the bunker hurts it within 90 frames, which shows the bunker is in its
        // range before any shield exists.
        Engine.RunFrames(90);
        Assert.True(Hurt(bunker));
        // The shield stands halfway between shooter and bunker, 2.25 from each.
        Entity shield = Spawn(level, "ud_2_06", PlayerSlot.Player1, at.x, at.y + 2.25f);
        Engine.RunFrames(20);
        // The 20 frames before this let the shield take effect, so the health read here is the
        // baseline.
        float bunkerHealth = bunker.Model.CurrentHealth.AsFloat();
        Engine.RunFrames(90);
        Assert.Equal(bunkerHealth, bunker.Model.CurrentHealth.AsFloat());
        Assert.True(Hurt(shield));
        // A second shield, around the shooter: its own relay is looked up, not the first shield's.
        shield.Model.AdjustHealth(-shield.Model.CurrentHealth.AsFloat());
        Spawn(level, "ud_2_06", PlayerSlot.Player1, at.x, at.y + 4.5f);
        Engine.RunFrames(20);
        bunkerHealth = bunker.Model.CurrentHealth.AsFloat();
        Engine.RunFrames(90);
        // The bunker losing health again shows that shots from inside the second shield are not
        // stopped.
        Assert.True(bunker.Model.CurrentHealth.AsFloat() < bunkerHealth);

        Entity trooper = Spawn(level, "ud_1_08", PlayerSlot.Player1, 4.5f, -8f);
        float speed = trooper.Model.MoveSpeed;
        int health = trooper.Model.MaxHealth;
        Entity warden = Spawn(level, "ud_1_06", PlayerSlot.Player1, 4.5f, -8.5f);
        Engine.RunFrames(5);
        // The trooper stands 0.5 from the warden. Speed must equal 1.3 times its old value to 2
        // decimals.
        Assert.Equal(speed * 1.3f, trooper.Model.MoveSpeed, 2);
        // Max health is truncated after scaling by 1.2: for example, 50 * 1.2f gives 60.
        Assert.Equal((int)(health * 1.2f), trooper.Model.MaxHealth);
        warden.Model.ReduceHealthToZero();
        Engine.RunFrames(30);
        Assert.Equal(speed, trooper.Model.MoveSpeed, 2);
        // 30 frames after the warden dies, both stats return to their values from before it came.
        Assert.Equal(health, trooper.Model.MaxHealth);

        NoEnergy(level.Player1);
        Spawn(level, "ud_3_04", PlayerSlot.Player1, -4.5f, -6f);
        Engine.RunFrames(30 * 7);
        // With generation stopped, the 5 points measured within 0.1 after 30 * 7 frames all come
        // from ud_3_04.
        Assert.Equal(5f, level.Player1.CurrentEnergyPoints, 1);
    }

    [Fact]
    public void PowerPlantGivesItsPlayerAnEnergyPointEveryHalfSecondOfItsLife()
    {
        Level level = Match();
        NoEnergy(level.Player1);
        Spawn(level, "ud_2_02", PlayerSlot.Player1, 4.5f, -6f);
        Engine.RunFrames(60);
        // 60 frames give 4 points, measured at precision 0.
        Assert.Equal(4f, level.Player1.CurrentEnergyPoints, 0);
        Engine.RunFrames(30 * 8);
        float energy = level.Player1.CurrentEnergyPoints;
        Engine.RunFrames(60);
        // Over 60 more frames, after 30 * 8 had passed, the energy doesn't change, so the plant
        // has stopped giving energy.
        Assert.Equal(energy, level.Player1.CurrentEnergyPoints);
    }

    /// <summary>Does what the player's commander's mechanic counts, on the player's side of the map.</summary>
    static void PlayToTheRuleOf(Level level, Player player)
    {
        PlayerSlot enemy = Player.GetEnemySlotForSlot(player.Slot);
        // The factor -1 puts Player1's actions at negative y and Player2's at positive y,
        // mirroring the same positions for each side.
        float side = player.Slot == PlayerSlot.Player1 ? -1f : 1f;
        // Only these four hero ids have a case; for any other hero the method does nothing.
        switch (player.HeroId)
        {
            case "cd_0_003": // own units dying
                // The trooper is killed as soon as it spawns, so only its death can fill the
                // energy.
                Spawn(level, "ud_1_08", player.Slot, -4.5f, 8f * side).Model.ReduceHealthToZero();
                break;
            case "cd_0_004": // units its buildings spawn
                Spawn(level, "ud_2_05", player.Slot, 4.5f, 8f * side);
                break;
            case "cd_0_005": // damage its spells deal
                Spawn(level, "ud_1", enemy, 4.5f, 3f * side);
                // The enemy ud_1 and the player's ud_6 share one spot, so ud_6 has a target right
                // there.
                Spawn(level, "ud_6", player.Slot, 4.5f, 3f * side);
                break;
            case "cd_0_007": // damage its units deal
                Spawn(level, "ud_1", enemy, -4.5f, 4.5f * side);
                // The enemy unit stands 2.5 further toward the enemy's side than the trooper, so
                // the two face each other.
                Spawn(level, "ud_1_08", player.Slot, -4.5f, 2f * side);
                break;
        }
    }

    [Theory]
    [InlineData("cd_0_003", "mis_2_2")]
    [InlineData("cd_0_007", "mis_2_3")]
    public void EachNewCommanderFillsItsHeroEnergyByItsOwnRule(string commander, string missionId)
    {
        // The player's commander and the mission's enemy commander (the mission unlocks it).
        Level level = Match(commander, missionId);
        // The enemy commander must be the mission's unlockHero, so the loop checks both
        // commanders' rules.
        Assert.Equal(GlobalAppData.instance.missionDataDictionary[missionId].unlockHero, level.Player2.HeroId);
        // Both players are checked in turn on the same level. The 30 frames before each check show
        // the energy stays at 0 until that player acts.
        foreach (Player player in new[] { level.Player1, level.Player2 })
        {
            Engine.RunFrames(30);
            Assert.Equal(0f, player.HeroEnergy);
            PlayToTheRuleOf(level, player);
            Engine.RunFrames(75);
            // The hero id is the failure message, so a failure names the commander whose rule
            // failed.
            Assert.True(player.HeroEnergy > 0f, player.HeroId);
        }
    }
}
