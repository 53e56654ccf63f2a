// Tests of the unit kinds in a campaign match as the program builds it, one per behaviour family: spawners, drops,
// area spells, shield/aura/stat mods, the energy maker and the commanders' hero mechanics.
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class UnitKindTests
{
    public UnitKindTests()
    {
        Engine.Reset();
        Scenes.RegisterAll();
        GameManager.IsSinglePlayer = true;
    }

    /// <summary>The mission's match under way, the AI's cards held back.</summary>
    static Level Match(string heroId = "cd_0_001")
    {
        Level level = MatchTests.StartMission(MatchTests.StartGame(heroId));
        level.Player2.AI.Enabled = false;
        return level;
    }

    static Entity Spawn(Level level, string unitId, PlayerSlot slot, float x, float y)
    {
        return level.AddEntitiesForPlayerAtPos(unitId, slot, new Vector3(x, y, 0f), 1);
    }

    static int Count(Player player, string unitId)
    {
        return player.OwnedEntities.Count(e => e != null && !e.Model.IsDestroyed && e.EntityId == unitId);
    }

    [Fact]
    public void BarracksSpawnsItsTroopersOnDeployAndEachIntervalAndTheCarrierLaunchesDronesAtAnEnemy()
    {
        Level level = Match();
        Spawn(level, "ud_2_05", PlayerSlot.Player1, -4.5f, -8f);
        Engine.RunFrames(45);
        Assert.Equal(3, Count(level.Player1, "ud_1_01"));
        Engine.RunFrames(30 * 6);
        Assert.True(Count(level.Player1, "ud_1_01") >= 4);

        Spawn(level, "ud_2_01", PlayerSlot.Player1, 4.5f, -8f);
        Engine.RunFrames(45);
        Spawn(level, "ud_2", PlayerSlot.Player2, 4.5f, -4f);
        Engine.RunFrames(60);
        Assert.True(Count(level.Player1, "ud_1_07") >= 1);
    }
}
