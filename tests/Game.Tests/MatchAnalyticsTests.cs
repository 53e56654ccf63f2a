// Tests of the match analytics and the achievement collection: a match played from the menu through the frame loop
// (as MatchTests plays it) against the game's server stand-in started in-process, the analytics event it records
// and the achievement data saved on the return; the tutorial matches' analytics events.
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class MatchAnalyticsTests : ProgramTestBase
{
    public MatchAnalyticsTests() : base("match-analytics-tests-")
    {
        AlmeliaDDNAManager.RecordedEvents.Clear();
    }

    /// <summary>A player who finished the tutorial, at the menu, with the achievement data read from the server.</summary>
    void ReachMenu()
    {
        MakePlayer("Tester");
        StartProgram();
        bool collected = false;
        AchievementDataCollectorHandler.OnDataCollectedFromBackend += () => collected = true;
        Assert.True(RunUntil(() => collected && TextAt("Header/Profile/Name") == "Tester"));
        RunFrames(40);
    }

    /// <summary>The multiplayer Siege match from the fight screen's Battle button (a new player's goes to the server's
    /// NPC), played until it is over: the player plays his hero unit and fires a missile at the enemy headquarters every
    /// third of a second, or the enemy fires them at his.</summary>
    Level PlayMatch(bool win)
    {
        // The arena's Siege, whose headquarters decides the match (the arena offers each mode).
        arenaData arena = GlobalAppData.instance.arenaDataDictionary[GlobalAppData.instance.playerProfile.arenaLevel];
        arena.Scenes = MatchScene.Siege;
        arena.GameModes = "Siege";
        Click("FightScreen/BattleButton");
        Assert.True(RunUntil(() => Level.Instance != null && Level.Instance.CurrentGameState == GameState.Running));
        Level level = Level.Instance;
        level.LocalPlayer.UnlimitedEnergy = true;
        level.OtherPlayer.UnlimitedEnergy = true;
        level.OtherPlayer.AI.Enabled = false;
        if (win)
        {
            // Damage to his own bunker fills the commander's hero energy; the player plays the hero unit.
            level.LocalPlayer.TowerEntities[0].Model.AdjustHealth(-50f);
            level.LocalPlayerInputHandler.SetupNewUnitForPlayer(level.LocalPlayer.HeroMechanic.HeroUnitForCurrentStage, new Vector3(-3f, -6f, 0f), 1);
            RunFrames(2);
            Assert.True(level.LocalPlayer.HasHeroUnitOnField);
        }
        Player shooter = win ? level.LocalPlayer : level.OtherPlayer;
        Vector3 target = (win ? level.OtherPlayer : level.LocalPlayer).MainBase.transform.position;
        for (int i = 0; i < 1200 && level.CurrentGameState != GameState.Over; i++)
        {
            if (i % 10 == 0) level.AddEntitiesForPlayerAtPos("ud_6", shooter.Slot, target, 1);
            Engine.Frame();
        }
        Assert.Equal(GameState.Over, level.CurrentGameState);
        return level;
    }

    /// <summary>The events the server recorded under the key, from its store file.</summary>
    JsonObject[] ServerEvents(string key)
    {
        JsonObject store = (JsonObject)JsonNode.Parse(File.ReadAllText(Path.Combine(root, "players.json")));
        return store["events"].AsArray().Select(e => e.AsObject()).Where(e => (string)e["eventKey"] == key).ToArray();
    }

    [Fact]
    public void WonMatchSendsItsAnalyticsToTheServerAndTheReturnSavesTheWinStreak()
    {
        ReachMenu();
        PlayMatch(true);
        Assert.True(RunUntil(() => ServerEvents("CC_SendAnalyticsData").Length == 1));
        JsonObject sent = ServerEvents("CC_SendAnalyticsData")[0]["attributes"].AsObject();
        Assert.Equal(3, (int)sent["playerscore"]);
        Assert.Equal(0, (int)sent["opponentscore"]);
        Assert.Equal("Tester", (string)sent["playername"]);
        Assert.Equal("cd_0_001", (string)sent["heroid"]);
        Assert.Equal(0, (int)sent["isCampaign"]);
        Assert.True((int)sent["gametime"] > 0);
        Assert.Contains("matchEnded(3, 0)", AlmeliaDDNAManager.RecordedEvents);

        RunFrames(60);
        Click("OK");
        Assert.True(RunUntil(() => loadedScenes.Last() == IntroScene.Name));
        ProfileData profile = ServerProfile();
        Assert.Equal(1, profile.achievementDataCollection["MatchesWonInStreak"]);
        Assert.Equal(1, profile.achievementDataCollection["HeroUnitsSpawned"]);
    }

    [Fact]
    public void LostMultiplayerMatchResetsTheWinStreakOnTheReturn()
    {
        ReachMenu();
        AchievementDataCollectorHandler.Instance.SetValueForElement("MatchesWonInStreak", 2);
        PlayMatch(false);
        Assert.Equal(MatchResultType.Lose, GameManager.Instance.LastMatchResult.Result);
        RunFrames(60);
        Click("OK");
        Assert.True(RunUntil(() => loadedScenes.Last() == IntroScene.Name));
        Assert.Equal(0, ServerProfile().achievementDataCollection["MatchesWonInStreak"]);
    }

    [Fact]
    public void TutorialMatchStartAndEndAreToldToTheAnalytics()
    {
        // A new device goes to the first tutorial mission.
        StartProgram();
        Assert.True(RunUntil(() => Level.Instance != null && Level.Instance.CurrentGameState == GameState.Running));
        Assert.Equal("m_00_001", GameManager.Instance.CurrentMatchConfig.MissionId);
        Assert.Contains("tutorialMatchStarted(m_00_001)", AlmeliaDDNAManager.RecordedEvents);

        Level.Instance.Player2.DestroyBase();
        Assert.True(RunUntil(() => Level.Instance.CurrentGameState == GameState.Over));
        Assert.Contains("tutorialMatchEnded(m_00_001, True)", AlmeliaDDNAManager.RecordedEvents);
    }
}
