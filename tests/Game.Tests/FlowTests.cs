// Tests of the jobs around the match: matchmaking through the Photon stand-in with the NPC fallback and the
// load-to-match screen, the return from a match (posted result, trophies, the match's box), the campaign map and
// its mission rewards, and the loot box reveal. The host's scenes from the splash scene on, through the frame loop,
// against the game's server stand-in started in-process with the tables of data/.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using AlmeliaServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zaltavik;

/// <summary>
/// Tests in one xUnit collection run one after another, never in parallel; that matters here
/// because the input, screen, store and engine state they drive is static and shared.
/// </summary>
[Collection("Engine")]
public class FlowTests : ProgramTestBase
{
    public FlowTests() : base("flow-tests-") { }

    /// <summary>A minute's wait for the server under load.</summary>
    protected override int TimeoutSeconds { get { return 60; } }

    /// <summary>A new player, given on the server a name and the finished tutorial, starts again and reaches the menu.</summary>
    GameManager StartAtTheMenu()
    {
        // The first start of a new player goes to the tutorial match; the profile is changed there
        // and saved, so the second start below reads it back from the server.
        StartProgram();
        Assert.True(RunUntil(() => loadedScenes.Contains(Scenes.TutorialMatch)));
        ProfileData profile = GlobalAppData.instance.playerProfile;
        // The stats dictionary is replaced, not added to, so this is the profile's only mission
        // entry.
        profile.campaignMissionStats = new Dictionary<string, int> { { "m_00_003", 3 } };
        profile.username = "Tester";
        bool? saved = null;
        GlobalAppData.instance.SaveProfileToServer(ok => saved = ok);
        // Asserting RunUntil's result fails the test when no answer comes in time; saved.Value
        // separates a refused save from a successful one.
        Assert.True(RunUntil(() => saved.HasValue) && saved.Value);

        StartProgram();
        // Waiting for both the name and the lucky box status ensures the menu was built from the
        // saved profile. Clearing the scene list afterwards lets each test assert exactly which
        // scenes loaded from the menu on.
        Assert.True(RunUntil(() => TextAt("Profile/Name") == "Tester" && GlobalAppData.instance.luckyBoxStatus != null));
        loadedScenes.Clear();
        return GameManager.Instance;
    }

    /// <summary>
    /// Only the most recent scene counts; the count check keeps an empty list from indexing at -1.
    /// </summary>
    bool Loaded(string scene) { return loadedScenes.Count > 0 && loadedScenes[loadedScenes.Count - 1] == scene; }

    [Fact]
    public void MultiplayerRequestFindsNoOpponentOnPhotonAndFallsBackToAnNpcMatch()
    {
        GameManager game = StartAtTheMenu();
        // Past the first matches, matchmaking goes to Photon at once.
        PlayerDataCollectorHandler.Instance.SetValueForElement("numMultiplayerMatchesPlayed", 4);

        // Game time before the click is the start from which the fallback's wait is measured
        // below.
        float asked = Time.time;
        Click("FightScreen/BattleButton");
        Assert.True(RunUntil(() => PhotonNetwork.inRoom));
        Assert.True(Loaded(LoadToMatchScene.Name));
        Assert.Equal("Searching for an opponent...", TextAt("LoadToMatchCanvas/LoadingText"));
        // The room holds only the local player: no opponent has joined.
        Assert.Single(PhotonNetwork.playerList);
        Assert.False(GameManager.IsSinglePlayer);
        // The shown estimate ends in "sec", which is stripped before parsing; anything else in the
        // text makes int.Parse throw and the test fail.
        int estimate = int.Parse(TextAt("LoadToMatchCanvas/EstimatedTimeValue").Replace("sec", ""));
        Assert.InRange(estimate, 8, 11);
        // The wait clock is read after a fixed count of frames; the pattern accepts two
        // neighbouring seconds because the frames spent before the room was joined also count.
        RunFrames(90);
        Assert.Matches("^0:0[34]$", TextAt("LoadToMatchCanvas/WaitTime"));

        // Once a match config exists and its scene is the last one loaded, the exact list shows
        // that nothing loaded between the load-to-match scene and the mode's match scene.
        Assert.True(RunUntil(() => game.CurrentMatchConfig != null && Loaded(game.CurrentMatchConfig.MatchScene)));
        Assert.Equal(new[] { LoadToMatchScene.Name, GameManager.GetSceneNameForGameMode(game.CurrentMatchConfig.GameMode) }, loadedScenes);
        // The fallback waits the table's time (10 s) give or take 2 s, then leaves Photon for the server's NPC.
        Assert.InRange(Time.time - asked, 8f, 12.5f);
        Assert.False(PhotonNetwork.connected);
        Assert.True(GameManager.IsSinglePlayer);
        Assert.Equal(MatchType.MultiplayerVsNPC, game.CurrentMatchConfig.MatchType);
        // The server picks the NPC, so any of these seven ids passes.
        Assert.Contains(game.MatchedNPC.NPCId, new[] { "bot_1", "bot_2", "bot_3", "bot_4", "bot_5", "bot_6", "bot_7" });
    }

    /// <summary>A multiplayer match against a player with 40 trophies ends as Level ends it, with its match-over
    /// screen showing the trophy change; the screen's button goes on.</summary>
    MatchOverUIHandler EndMultiplayerMatch(GameManager game, bool won)
    {
        // Match state is set directly instead of playing a match. A multiplayer config with a
        // fixed enemy of 40 trophies gives the trophy calculation a known input; a win is 2 to 1
        // in battle points, a loss 0 to 1.
        GameManager.IsSinglePlayer = false;
        game.CurrentMatchConfig = MatchConfig.GetMatchConfig(1, MatchType.MultiPlayer);
        game.CurrentMatchConfig.EnemyInfo.Trophies = 40;
        game.LastMatchResult = new MatchResult { PlayerWon = won, Result = won ? MatchResultType.Win : MatchResultType.Lose, LocalPlayerBattlePoints = won ? 2 : 0, OtherPlayerBattlePoints = 1 };
        // The handler gets only the text and the group its trophy display writes to. It is
        // subscribed before the adjustment so the trophy event is not missed.
        MatchOverUIHandler matchOver = new GameObject("MatchOver").AddComponent<MatchOverUIHandler>();
        matchOver.TxtEarnedMedals = new GameObject("EarnedMedals").AddComponent<Text>();
        matchOver.GrpEarnedTrophies = new GameObject("EarnedTrophies");
        game.OnPlayerTrophiesAdjusted += matchOver.ShowTrophyChange;
        game.ListMatchReward();
        game.AdjustPlayerTrophiesIfNecessary();
        // The trophy change is worked out asynchronously; the flag shows when it is done.
        Assert.True(RunUntil(() => game.LastMatchResult.CalculatedPlayerTrophyChange));
        return matchOver;
    }

    void SaveProfile()
    {
        // Same save-and-wait as in StartAtTheMenu, for tests that change the profile after
        // reaching the menu.
        bool? saved = null;
        GlobalAppData.instance.SaveProfileToServer(ok => saved = ok);
        Assert.True(RunUntil(() => saved.HasValue) && saved.Value);
    }

    [Fact]
    public void CancelledMatchmakingLeavesPhotonAndTheMenuStaysWithoutAnNpcMatch()
    {
        GameManager game = StartAtTheMenu();
        PlayerDataCollectorHandler.Instance.SetValueForElement("numMultiplayerMatchesPlayed", 4);
        Click("FightScreen/BattleButton");
        Assert.True(RunUntil(() => PhotonNetwork.inRoom));

        // Cancel is pressed while the player is in the Photon room and the fallback is still
        // pending.
        Click("LoadToMatchCanvas/Cancel");
        Assert.True(RunUntil(() => Loaded(IntroScene.Name)));
        Assert.False(PhotonNetwork.connected);
        Assert.Null(game.CurrentMatchConfig);
        // These frames give a fallback left pending time to load a match scene, which would then
        // appear in the exact scene list below.
        RunFrames(450);
        Assert.Equal(new[] { LoadToMatchScene.Name, IntroScene.Name }, loadedScenes);
    }

    [Fact]
    public void ReturnFromAWonMatchPostsTheResultShowsTheTrophiesAndAddsTheMatchBox()
    {
        GameManager game = StartAtTheMenu();
        MatchOverUIHandler matchOver = EndMultiplayerMatch(game, true);
        int earned = game.LastMatchResult.AdjustedPlayerTrophies;
        // The profile total equals the change, so this test relies on the new player starting from
        // zero trophies.
        Assert.True(earned > 0);
        Assert.Equal("+" + earned, matchOver.TxtEarnedMedals.text);
        Assert.Equal(earned, GlobalAppData.instance.playerProfile.trophies);

        // ReturnToMenu goes through the return-from-match scene to the menu; the counters, the
        // cleared config and the server profile are checked only after that.
        matchOver.ReturnToMenu();
        Assert.True(RunUntil(() => Loaded(IntroScene.Name)));
        Assert.Equal(new[] { ReturnFromMatchScene.Name, IntroScene.Name }, loadedScenes);
        Assert.Null(game.CurrentMatchConfig);
        Assert.Equal(1, PlayerDataCollectorHandler.Instance.GetValueForEntry<int>("numMultiplayerMatchesPlayed"));
        Assert.Equal(1, PlayerDataCollectorHandler.Instance.GetValueForEntry<int>("numMultiplayerMatchesWon"));
        ProfileData profile = ServerProfile();
        Assert.Equal(earned, profile.trophies);
        // The won match's box sits in the first slot, not yet unlocking, on the server and in the
        // local copy alike.
        Assert.Equal("lbi_07_1", profile.luckyBoxInventory[0].luckyBoxID);
        Assert.False(profile.luckyBoxInventory[0].bUnlockStarted);
        Assert.Equal("lbi_07_1", GlobalAppData.instance.playerProfile.luckyBoxInventory[0].luckyBoxID);
    }

    [Fact]
    public void LostMatchCostsTrophiesAndBringsNoBox()
    {
        GameManager game = StartAtTheMenu();
        GlobalAppData.instance.playerProfile.trophies = 100;
        SaveProfile();
        // The match scene takes the loss at its start; the screen shows the match's change from before that.
        BackendManager.Instance.PreMatchTrophyUpdate(40, MatchType.MultiPlayer);
        // The pre-match deduction is asynchronous; this waits for it to reach the local profile
        // before the match is ended.
        Assert.True(RunUntil(() => GlobalAppData.instance.playerProfile.trophies < 100));
        MatchOverUIHandler matchOver = EndMultiplayerMatch(game, false);
        int lost = game.LastMatchResult.AdjustedPlayerTrophies;
        Assert.True(lost < 0);
        // A loss shows its own minus sign and no plus sign. The total is 100 plus the change
        // because the shown change counts from before the pre-match deduction.
        Assert.Equal(lost.ToString(), matchOver.TxtEarnedMedals.text);
        Assert.Equal(100 + lost, GlobalAppData.instance.playerProfile.trophies);

        matchOver.ReturnToMenu();
        Assert.True(RunUntil(() => Loaded(IntroScene.Name)));
        Assert.Equal(0, PlayerDataCollectorHandler.Instance.GetValueForEntry<int>("numMultiplayerMatchesWon"));
        ProfileData profile = ServerProfile();
        Assert.Equal(100 + lost, profile.trophies);
        // No slot holds a box after a loss.
        Assert.All(profile.luckyBoxInventory, slot => Assert.Null(slot));
    }

    [Fact]
    public void WithEverySlotTakenTheWonMatchGivesACoinBoxOpenedAtOnce()
    {
        GameManager game = StartAtTheMenu();
        ProfileData profile = GlobalAppData.instance.playerProfile;
        // Four entries, each a box whose unlock is still far off, fill the inventory so the won
        // match's box has no free slot.
        profile.luckyBoxInventory = Enumerable.Range(0, 4).Select(i => new LuckyBoxUnlockInfo { luckyBoxID = "lbi_07_1", unlockTimeRaw = "2030-01-01T00:00:00Z" }).ToList();
        SaveProfile();
        // Coins are read after the save, as the base that the revealed amount is added to.
        int coins = (int)profile.softCurrency;

        EndMultiplayerMatch(game, true).ReturnToMenu();
        Assert.True(RunUntil(() => Find("LuckyBox/UIOverlay/Tap") != null));
        // Two frames after the overlay appears, and after each tap, pass before texts are read.
        RunFrames(2);
        Assert.Equal("Coin box", TextAt("LuckyBox/BoxName"));
        Click("UIOverlay/Tap");
        RunFrames(2);
        Assert.Equal("Coins", TextAt("UIOverlay/Item/Name"));
        // The leading plus is trimmed so the amount parses as a number; the coin box gives 10 to
        // 20.
        int won = int.Parse(TextAt("UIOverlay/Item/Amount").TrimStart('+'));
        Assert.InRange(won, 10, 20);
        Click("UIOverlay/Tap");

        Assert.True(RunUntil(() => Loaded(IntroScene.Name)));
        // The coins opened at once reach the server's profile.
        Assert.Equal(coins + won, (int)ServerProfile().softCurrency);
    }

    [Fact]
    public void CampaignMissionWonIsRecordedItsRewardGrantedAndTheMapShowsTheNextMission()
    {
        GameManager game = StartAtTheMenu();
        int coins = (int)GlobalAppData.instance.playerProfile.softCurrency;
        Click("FightScreen/CampaignButton");
        Assert.True(RunUntil(() => Loaded(MissionMapScene.Name)));
        RunFrames(2);
        Assert.Equal("Mission 1-1", TextAt("MissionInfo/Info/Name"));
        // On the map, the first target is current and the second still hidden.
        Assert.NotNull(Find("Target1/CurrentTarget"));
        Assert.NotNull(Find("Target2/Hidden"));

        Click("MissionInfo/Info/Start");
        Assert.True(RunUntil(() => Loaded(LoadToMatchScene.Name)));
        RunFrames(2);
        Assert.Equal("Starting the match...", TextAt("LoadToMatchCanvas/LoadingText"));
        // A campaign match offers no Cancel on its loading screen, unlike matchmaking.
        Assert.Null(Find("LoadToMatchCanvas/Cancel"));
        Assert.True(RunUntil(() => Loaded(MatchScene.Siege)));
        Assert.Equal("mis_1_1", game.CurrentMatchConfig.MissionId);

        // Won with one point: the mission's first reward, 100 coins, shown in a box.
        game.LastMatchResult = new MatchResult { PlayerWon = true, Result = MatchResultType.Win, LocalPlayerBattlePoints = 1 };
        game.GoToReturnFromMatchScene();
        // The failure message lists the loaded scenes to show where the flow stopped.
        Assert.True(RunUntil(() => Find("LuckyBox/UIOverlay/Tap") != null), string.Join(",", loadedScenes));
        RunFrames(2);
        Assert.Equal("Reward box", TextAt("LuckyBox/BoxName"));
        Click("UIOverlay/Tap");
        RunFrames(2);
        Assert.Equal("Coins", TextAt("UIOverlay/Item/Name"));
        Assert.Equal("+100", TextAt("UIOverlay/Item/Amount"));
        Click("UIOverlay/Tap");

        Assert.True(RunUntil(() => Loaded(MissionMapScene.Name) && Find("MissionInfo/Info/Name") != null));
        Assert.Equal("Mission 1-2", TextAt("MissionInfo/Info/Name"));
        Assert.NotNull(Find("Target1/Finished"));
        Assert.NotNull(Find("Target2/CurrentTarget"));
        // The line from the finished mission to the next sends a marker each second.
        RunFrames(45);
        Assert.NotNull(Find("NextMissionFx(Clone)/ArrowHead"));
        ProfileData profile = ServerProfile();
        // The one point of the win is recorded for the mission, and the coins of its first tier
        // are on the server.
        Assert.Equal(1, profile.campaignMissionStats["mis_1_1"]);
        Assert.Equal(coins + 100, (int)profile.softCurrency);
    }

    [Fact]
    public void AfterAWonMissionLeftByItsOkButtonTheNextMissionFromTheMapBegins()
    {
        GameManager game = StartAtTheMenu();
        Click("FightScreen/CampaignButton");
        Assert.True(RunUntil(() => Loaded(MissionMapScene.Name) && Find("MissionInfo/Info/Start") != null));
        Click("MissionInfo/Info/Start");
        Assert.True(RunUntil(() => Level.Instance != null && Level.Instance.CurrentGameState == GameState.Running));
        Entity headquarters = Level.Instance.Player2.MainBase;
        // Taking all of the enemy main base's current health ends the match as a win, through the
        // game's own game-over path.
        headquarters.Model.AdjustHealth(-headquarters.Model.CurrentHealth.AsFloat());
        Assert.True(RunUntil(() => Find("GameOverMenu/OK") != null));
        Click("GameOverMenu/OK");
        // The reward boxes tapped through, back on the map.
        Assert.True(RunUntil(() =>
        {
            // Clicking inside the wait condition taps through however many reward screens appear,
            // one per frame on which the tap target exists.
            if (Find("UIOverlay/Tap") != null) Click("UIOverlay/Tap");
            return Loaded(MissionMapScene.Name) && Find("MissionInfo/Info/Start") != null;
        }));

        Click("MissionInfo/Info/Start");
        Assert.True(RunUntil(() => Loaded(MatchScene.Siege) && Level.Instance != null && Level.Instance.CurrentGameState == GameState.Running));
        Assert.Equal("mis_1_2", game.CurrentMatchConfig.MissionId);
        float energy = Level.Instance.LocalPlayer.CurrentEnergyPoints;
        RunFrames(30);
        // Rising energy over these frames shows that the second match's game loop is running.
        Assert.True(Level.Instance.LocalPlayer.CurrentEnergyPoints > energy);
    }

    [Fact]
    public void MissionWonAgainWithMorePointsGrantsOnlyTheNewRewardTiers()
    {
        GameManager game = StartAtTheMenu();
        ProfileData start = GlobalAppData.instance.playerProfile;
        // One point already recorded means tier 1 was earned before and must not be granted again.
        start.campaignMissionStats["mis_1_3"] = 1;
        SaveProfile();
        int coins = (int)start.softCurrency, gems = (int)start.hardCurrency, medics = start.cardCollection["ud_5"].owned;
        // The server fails the progress update, as a dropped connection would; the profile upload still saves it.
        var scripts = (Dictionary<string, Func<JsonObject, Dictionary<string, string>, JsonObject>>)typeof(GameServer).GetField("scripts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
        // The replacement holds for this server instance for the rest of the test, so every
        // progress update call fails with 503.
        scripts["CC_UpdateCampaignProgress"] = (player, args) => throw new ApiError(503, "Service unavailable");

        game.StartCampaignMission("mis_1_3");
        Assert.True(RunUntil(() => Loaded(MatchScene.Siege)));
        // Three points: tier 2 (10 gems) and tier 3 (2 cards ud_5, added by the server); tier 1 was had before.
        game.LastMatchResult = new MatchResult { PlayerWon = true, Result = MatchResultType.Win, LocalPlayerBattlePoints = 3 };
        game.GoToReturnFromMatchScene();
        Assert.True(RunUntil(() => Find("LuckyBox/UIOverlay/Tap") != null));
        RunFrames(2);
        var shown = new List<string>();
        for (int i = 0; i < 2; i++)
        {
            Click("UIOverlay/Tap");
            RunFrames(2);
            shown.Add(TextAt("Item/Name") + " " + TextAt("Item/Amount"));
        }
        // Exactly two items, gems then medic cards, are revealed; no coins are revealed, since the
        // first tier is not granted again.
        Assert.Equal(new[] { "Gems +10", "Medic +2" }, shown);
        Click("UIOverlay/Tap");
        // A third tap brings up the overview; the tap after it closes the box.
        Assert.True(RunUntil(() => Find("Overview") != null));
        Click("UIOverlay/Tap");

        Assert.True(RunUntil(() => Loaded(MissionMapScene.Name)));
        ProfileData profile = ServerProfile();
        Assert.Equal(3, profile.campaignMissionStats["mis_1_3"]);
        // Unchanged coins and the added gems and cards on the server show that the failed progress
        // call did not lose the rewards, and that tier 1 was not paid twice.
        Assert.Equal(coins, (int)profile.softCurrency);
        Assert.Equal(gems + 10, (int)profile.hardCurrency);
        Assert.Equal(medics + 2, profile.cardCollection["ud_5"].owned);
    }

    [Fact]
    public void OpeningALootBoxRevealsItsCardsAndCoinsAsTheServerAnswered()
    {
        StartAtTheMenu();
        luckyBoxInfo box = null;
        // The server opens a free box and answers with its contents; the reveal below is compared
        // with that answer.
        LuckyBoxProvider.Instance.OpenLuckyBox(BackendManager.Instance, LuckyBox.SlotType.Free, "lbi_01_1", 0, 0, info => box = info);
        Assert.True(RunUntil(() => box != null));
        bool closed = false;
        LuckyBoxProvider.Instance.ShowLuckyBoxAsync(box, () => closed = true);
        Assert.True(RunUntil(() => Find("LuckyBox/UIOverlay/Tap") != null));
        RunFrames(2);
        Assert.Equal("Free box", TextAt("LuckyBox/BoxName"));

        var shown = new List<string>();
        // Taps go on until the overview appears. The cap of 20 stops a reveal that never ends from
        // looping forever.
        while (Find("Overview") == null && shown.Count < 20)
        {
            Click("UIOverlay/Tap");
            RunFrames(20);
            if (Find("UIOverlay/Item") != null) shown.Add(TextAt("Item/Name") + " " + TextAt("Item/Amount"));
        }
        // The coins come first, then each card under its English name from the string table, in
        // the order of the server's answer.
        var expected = new List<string> { "Coins +" + box.sc };
        expected.AddRange(box.cards.Select(c => GlobalAppData.instance.stringDictionary[c.id + "_name"].en + " +" + c.amount));
        Assert.Equal(expected, shown);
        Assert.Equal("+" + box.sc, TextAt("Overview/Coins/Amount"));
        // Overview card slots are numbered from 1 in the same order as the server's card list.
        Assert.Equal(box.cards.Select(c => "+" + c.amount), box.cards.Select((c, i) => TextAt("Overview/Card" + (i + 1) + "/Amount")));

        Click("UIOverlay/Tap");
        // A scene count of one means the box's scene was unloaded along with the close callback.
        Assert.True(RunUntil(() => closed && SceneManager.sceneCount == 1));
        Assert.Equal(3, box.cards.Sum(c => c.amount));

        // A box of coins and gems alone shows the gems after the coins, and closes at the next tap.
        closed = false;
        LuckyBoxProvider.Instance.ShowLuckyBoxAsync(new luckyBoxInfo { sc = 10, hc = 5, luckyBoxName = "reward_box", cards = new luckyBoxCardInfo[0] }, () => closed = true);
        Assert.True(RunUntil(() => Find("LuckyBox/UIOverlay/Tap") != null));
        shown.Clear();
        for (int i = 0; i < 2; i++)
        {
            Click("UIOverlay/Tap");
            RunFrames(20);
            shown.Add(TextAt("Item/Name") + " " + TextAt("Item/Amount"));
        }
        Assert.Equal(new[] { "Coins +10", "Gems +5" }, shown);
        // After both items the box is still open.
        Assert.False(closed);
        Click("UIOverlay/Tap");
        Assert.True(RunUntil(() => closed));
    }
}
