// Tests of the match against the AI: a whole single-player match started as GameManager starts it, through the
// scene load and the frame loop to the match-over screen, then the rules the match rests on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class MatchTests
{
    public MatchTests()
    {
        Engine.Reset();
        Scenes.RegisterAll();
        GameManager.IsSinglePlayer = true;
    }

    /// <summary>The objects the splash scene leaves alive, the data tables loaded and a signed-in player.</summary>
    static GameManager StartGame(string heroId = "cd_1")
    {
        GlobalAppData appData = new GameObject("GlobalAppData").AddComponent<GlobalAppData>();
        Set(appData, "dataLoader", appData.gameObject.AddComponent<GameDataLoader>());
        GameObject backend = new GameObject("Backend");
        backend.SetActive(false);
        Set(appData, "onlineServices", backend.AddComponent<BackendManager>());
        UnityEngine.Object.DontDestroyOnLoad(appData.gameObject);
        bool? ready = null;
        appData.StartCoroutine(appData.PrepareGameData(ok => ready = ok));
        Engine.RunFrames(5);
        Assert.True(ready);
        appData.playerProfile = new ProfileData
        {
            userID = "u1", username = "Tester", trophies = 0, xp = 0, currentHand = 0,
            hands = new List<HandData> { new HandData { generalID = heroId, unitIDs = new List<string> { "ud_1", "ud_2", "ud_3", "ud_4", "ud_5", "ud_6", "ud_7", "ud_8" } } },
            cardCollection = new Dictionary<string, CardCollectionInfo>(),
            campaignMissionStats = new Dictionary<string, int>(),
        };
        GameObject net = new GameObject("NetLauncher");
        net.AddComponent<NetLauncher>();
        UnityEngine.Object.DontDestroyOnLoad(net);
        GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
        UnityEngine.Object.DontDestroyOnLoad(game.gameObject);
        Engine.Frame();
        return game;
    }

    static void Set(object target, string field, object value)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (info != null) { info.SetValue(target, value); return; }
        }
    }

    /// <summary>The campaign mission's match, loaded as GameManager loads it, run until it is under way.</summary>
    static Level StartMission(GameManager game, string missionId = "mis_1_1")
    {
        game.CurrentMatchConfig = MatchConfig.GetMatchConfig(missionId, MatchType.SinglePlayer);
        game.StartSinglePlayerGame(0f, false);
        for (int i = 0; i < 200 && (Level.Instance == null || Level.Instance.CurrentGameState != GameState.Running); i++)
            Engine.Frame();
        Assert.Equal(GameState.Running, Level.Instance.CurrentGameState);
        return Level.Instance;
    }

    [Fact]
    public void SinglePlayerMissionAgainstTheAIEndsOnTheMatchOverScreenWithAWinner()
    {
        GameManager game = StartGame();
        Level level = StartMission(game);
        Assert.Equal(3, level.Player1.BaseEntitites.Count);
        Assert.Equal(3, level.Player2.BaseEntitites.Count);
        Assert.IsType<EntireAI>(level.Player2.AI);

        // The player fires a missile at the enemy headquarters every third of a second until it falls (the debug
        // energy flag keeps him paid).
        level.LocalPlayer.UnlimitedEnergy = true;
        Vector3 headquarters = level.Player2.MainBase.transform.position;
        for (int i = 0; i < 1200 && level.CurrentGameState != GameState.Over; i++)
        {
            if (i % 10 == 0 && !level.LocalPlayerInputHandler.IsSyncing)
                level.LocalPlayerInputHandler.SetupNewUnitForPlayer("ud_6", headquarters, 1);
            Engine.Frame();
        }
        Engine.RunFrames(60);

        Assert.Equal(GameState.Over, level.CurrentGameState);
        Assert.True(level.Player2.BaseDestroyed);
        Assert.Equal(MatchResultType.Win, game.LastMatchResult.Result);
        Assert.Equal(3, game.LastMatchResult.LocalPlayerBattlePoints);
        MatchOverUIHandler matchOver = UnityEngine.Object.FindObjectOfType<MatchOverUIHandler>();
        Assert.True(matchOver.gameObject.activeInHierarchy);
        Assert.Equal(StringUtility.GetLocalizedString("ingame_victory"), matchOver.GameOverHeaderTF.text);
        Assert.Equal("Tester", matchOver.LocalPlayerNameTF.text);
    }

    /// <summary>A card of the local player's deployed as the drop commits it: through the synced input.</summary>
    static Entity Deploy(Level level, string unitId, float x, float y)
    {
        int before = level.EntitiesInPlay.Count;
        level.LocalPlayerInputHandler.SetupNewUnitForPlayer(unitId, new Vector3(x, y, 0f), 1);
        Engine.RunFrames(2);
        return level.EntitiesInPlay[level.EntitiesInPlay.Count - 1];
    }

    [Fact]
    public void DeployedUnitWalksItsLaneAndAttacksTheEnemyBunkerInRange()
    {
        Level level = StartMission(StartGame());
        level.Player2.AI.Enabled = false;
        Entity tank = Deploy(level, "ud_2", -4.5f, -7f);
        Entity bunker = level.Player2.BaseEntitites.Find(e => e.transform.position.x < 0 && e.EntityId == "ud_0_02");

        for (int i = 0; i < 30 * 20 && bunker.Model.CurrentHealth >= bunker.Model.MaxHealth; i++)
        {
            Engine.Frame();
        }
        Assert.True(tank.transform.position.y > 0f);
        Assert.True(bunker.Model.CurrentHealth < bunker.Model.MaxHealth);
    }
}
