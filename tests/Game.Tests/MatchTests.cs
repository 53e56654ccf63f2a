// Tests of the match against the AI: a whole single-player match started as GameManager starts it, through the
// scene load and the frame loop to the match-over screen, then the rules the match rests on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Classes in the xUnit collection "Engine" run one after another, never in parallel, because every
/// test here drives the same static Engine, scene registry and singletons such as Level.Instance,
/// PlayerCardsHandler.Instance and IngameUI.Instance.
/// </summary>
[Collection("Engine")]
public class MatchTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test: the engine is
    /// reset, the scenes are registered again and the single-player flag is set before any
    /// GameManager is created.
    /// </summary>
    public MatchTests()
    {
        Engine.Reset();
        Scenes.RegisterAll();
        GameManager.IsSinglePlayer = true;
    }

    /// <summary>The objects the splash scene leaves alive, the data tables loaded and a signed-in player.</summary>
    internal static GameManager StartGame(string heroId = "cd_0_001")
    {
        GlobalAppData appData = new GameObject("GlobalAppData").AddComponent<GlobalAppData>();
        SceneBuilder.Set(appData, "dataLoader", appData.gameObject.AddComponent<GameDataLoader>());
        GameObject backend = new GameObject("Backend");
        // The backend object is made inactive before BackendManager is added, so the component's
        // Awake and OnEnable do not run while the match is played.
        backend.SetActive(false);
        SceneBuilder.Set(appData, "onlineServices", backend.AddComponent<BackendManager>());
        // DontDestroyOnLoad keeps the data objects alive through the scene load that
        // StartSinglePlayerGame starts later.
        UnityEngine.Object.DontDestroyOnLoad(appData.gameObject);
        // ready stays null until PrepareGameData calls back; Assert.True on a null bool? fails
        // just as on false, so the data must be loaded and reported ok within the five frames.
        bool? ready = null;
        appData.StartCoroutine(appData.PrepareGameData(ok => ready = ok));
        Engine.RunFrames(5);
        Assert.True(ready);
        // The splash's achievement collector, into which the match merges what it counted (no profile loaded, so no backend call).
        typeof(BackendManager).GetProperty("ProfileIsReady").SetValue(null, false);
        AchievementDataCollectorHandler achievements = new GameObject("AchievementDataCollector").AddComponent<AchievementDataCollectorHandler>();
        UnityEngine.Object.DontDestroyOnLoad(achievements.gameObject);
        achievements.Setup();
        // The profile's only hand is hand 0, as currentHand selects: the hero id passed in plus
        // eight units ud_1 to ud_8, which the tests below play as cards.
        appData.playerProfile = new ProfileData
        {
            userID = "u1", username = "Tester", trophies = 0, arenaLevel = 1, xp = 0, currentHand = 0,
            hands = new List<HandData> { new HandData { generalID = heroId, unitIDs = new List<string> { "ud_1", "ud_2", "ud_3", "ud_4", "ud_5", "ud_6", "ud_7", "ud_8" } } },
            cardCollection = new Dictionary<string, CardCollectionInfo>(),
            campaignMissionStats = new Dictionary<string, int>(),
        };
        GameObject net = new GameObject("NetLauncher");
        net.AddComponent<NetLauncher>();
        UnityEngine.Object.DontDestroyOnLoad(net);
        GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
        UnityEngine.Object.DontDestroyOnLoad(game.gameObject);
        // One frame lets the objects just created start up before a caller loads a mission.
        Engine.Frame();
        return game;
    }

    /// <summary>The campaign mission's match, loaded as GameManager loads it, run until it is under way.</summary>
    internal static Level StartMission(GameManager game, string missionId = "mis_1_1")
    {
        game.CurrentMatchConfig = MatchConfig.GetMatchConfig(missionId, MatchType.SinglePlayer);
        game.StartSinglePlayerGame(0f, false);
        // Level.Instance is null until the match scene has loaded, so the null check comes first;
        // 200 frames cap the wait, and the assertion below fails if the match is not Running by
        // then.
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
        // Each side starts with three base entities.
        Assert.Equal(3, level.Player1.BaseEntitites.Count);
        Assert.Equal(3, level.Player2.BaseEntitites.Count);
        Assert.IsType<EntireAI>(level.Player2.AI);

        // The player fires a missile at the enemy headquarters every third of a second until it falls (the debug
        // energy flag keeps him paid).
        level.LocalPlayer.UnlimitedEnergy = true;
        // Read once, since the headquarters stays in place.
        Vector3 headquarters = level.Player2.MainBase.transform.position;
        // 1200 frames cap a match that never ends; the loop stops on the first frame the state is
        // Over.
        for (int i = 0; i < 1200 && level.CurrentGameState != GameState.Over; i++)
        {
            // i % 10 gives a drop on every tenth frame; a drop is skipped while the previous one's
            // input is still syncing, so drops never overlap.
            if (i % 10 == 0 && !level.LocalPlayerInputHandler.IsSyncing)
                level.LocalPlayerInputHandler.SetupNewUnitForPlayer("ud_6", headquarters, 1);
            Engine.Frame();
        }
        // Sixty more frames for the match-over screen to come up after the state turns Over.
        Engine.RunFrames(60);

        Assert.Equal(GameState.Over, level.CurrentGameState);
        Assert.True(level.Player2.BaseDestroyed);
        Assert.Equal(MatchResultType.Win, game.LastMatchResult.Result);
        // A win against the AI by destroying the headquarters is reported with 3 battle points.
        Assert.Equal(3, game.LastMatchResult.LocalPlayerBattlePoints);
        MatchOverUIHandler matchOver = UnityEngine.Object.FindObjectOfType<MatchOverUIHandler>();
        Assert.True(matchOver.gameObject.activeInHierarchy);
        Assert.Equal(StringUtility.GetLocalizedString("ingame_victory"), matchOver.GameOverHeaderTF.text);
        Assert.Equal("Tester", matchOver.LocalPlayerNameTF.text);

        // Clicking the object named OK leaves the match; three frames later the active scene is
        // the one GameManager returns to.
        InputSimulator.Click(GameObject.Find("OK"));
        Engine.RunFrames(3);
        Assert.Equal(GameManager.c_ReturnFromMatch, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    /// <summary>A card of the local player's deployed as the drop commits it: through the synced input.</summary>
    static Entity Deploy(Level level, string unitId, float x, float y)
    {
        int before = level.EntitiesInPlay.Count;
        level.LocalPlayerInputHandler.SetupNewUnitForPlayer(unitId, new Vector3(x, y, 0f), 1);
        // Two frames for the synced input to commit the drop.
        Engine.RunFrames(2);
        // The deployed unit is taken as the last entry, so this relies on the drop appending to
        // EntitiesInPlay; for a card with several units it is the last of them.
        return level.EntitiesInPlay[level.EntitiesInPlay.Count - 1];
    }

    [Fact]
    public void DeployedUnitWalksItsLaneAndAttacksTheEnemyBunkerInRange()
    {
        Level level = StartMission(StartGame());
        // With the AI off, only the deployed unit acts.
        level.Player2.AI.Enabled = false;
        // (−4.5, −7) is on the player's half, left of centre.
        Entity tank = Deploy(level, "ud_2", -4.5f, -7f);
        // The enemy bunker ud_0_02 on the left, picked by x < 0, is the one on the tank's lane.
        Entity bunker = level.Player2.BaseEntitites.Find(e => e.transform.position.x < 0 && e.EntityId == "ud_0_02");

        // At most 30 × 20 frames; the loop ends on the first frame the bunker has lost health.
        for (int i = 0; i < 30 * 20 && bunker.Model.CurrentHealth >= bunker.Model.MaxHealth; i++)
        {
            Engine.Frame();
        }
        // y > 0 means the tank has crossed into the enemy half.
        Assert.True(tank.transform.position.y > 0f);
        Assert.True(bunker.Model.CurrentHealth < bunker.Model.MaxHealth);
    }

    [Fact]
    public void MissileDamagesEveryEnemyInItsRadiusAndNoneOutside()
    {
        Level level = StartMission(StartGame());
        level.Player2.AI.Enabled = false;
        // Two enemy groups at the same height, 9 apart on x, so only one fits the missile's
        // radius.
        level.AddEntitiesForPlayerAtPos("ud_1", PlayerSlot.Player2, new Vector3(-4.5f, 3f, 0f), 1);
        level.AddEntitiesForPlayerAtPos("ud_1", PlayerSlot.Player2, new Vector3(4.5f, 3f, 0f), 1);
        List<Entity> near = level.Player2.OwnedEntities.FindAll(e => e.EntityId == "ud_1" && e.transform.position.x < 0);
        List<Entity> far = level.Player2.OwnedEntities.FindAll(e => e.EntityId == "ud_1" && e.transform.position.x > 0);
        // One AddEntitiesForPlayerAtPos call with ud_1 puts three units there.
        Assert.Equal(3, near.Count);

        // The missile is aimed at the centre of the near group.
        Deploy(level, "ud_6", -4.5f, 3f);
        Engine.RunFrames(45);

        // A destroyed entity already compares equal to null through Unity's overloaded ==, so
        // either state counts as killed.
        Assert.All(near, e => Assert.True(e == null || e.Model.IsDestroyed));
        // The far group keeps 120 health each, untouched by the blast.
        Assert.All(far, e => Assert.Equal(120f, e.Model.CurrentHealth.AsFloat()));
    }

    [Fact]
    public void EnergyRegeneratesAndADraggedCardIsRefusedWithoutEnoughEnergy()
    {
        Level level = StartMission(StartGame());
        level.Player2.AI.Enabled = false;
        Player player = level.LocalPlayer;
        player.SetEnergyPoints(1f);
        Engine.RunFrames(60);
        // From 1 to about 3 in 60 frames: roughly one point per 30 frames.
        Assert.InRange(player.CurrentEnergyPoints, 2.8f, 3.2f);

        int notEnough = 0;
        level.OnNotEnoughEnegry += () => notEnough++;
        int entities = level.EntitiesInPlay.Count;
        // The card is held and dropped with only about 3 energy.
        level.AddEntityForPlayerInHand("ud_2", PlayerSlot.Player1);
        level.DropEntitiesHeldByPlayer();
        Engine.RunFrames(3);
        Assert.Equal(1, notEnough);
        Assert.Equal(entities, level.EntitiesInPlay.Count);
        // The refused card is not left in the player's hand of held entities either.
        Assert.Empty(level.EntitiesHeldByLocalPlayer);

        // The refused card is not reported again with the next one played.
        var played = new List<string>();
        level.OnCardsPlayedSuccessfull += (cards, unitLevel) => played.AddRange(cards);
        // With 5 energy, the card's cost plus three frames of regeneration leaves between 1 and
        // 1.5.
        player.SetEnergyPoints(5f);
        level.AddEntityForPlayerInHand("ud_2", PlayerSlot.Player1);
        level.DropEntitiesHeldByPlayer();
        Engine.RunFrames(3);
        Assert.Equal(entities + 1, level.EntitiesInPlay.Count);
        Assert.Equal(new[] { "ud_2" }, played);
        Assert.InRange(player.CurrentEnergyPoints, 1f, 1.5f);

        player.SetEnergyPoints(9.9f);
        Engine.RunFrames(30);
        // 9.9 plus 30 frames of regeneration would pass 10; the result is exactly 10, so energy is
        // capped there.
        Assert.Equal(10f, player.CurrentEnergyPoints);
    }

    /// <summary>A match of the game mode in its scene, as a friendly battle picks it (no trophies at stake), the AI idle.</summary>
    static Level StartMode(GameManager game, string scene, GameMode mode)
    {
        game.CurrentMatchConfig = MatchConfig.GetMatchConfig(scene, mode, MatchType.SinglePlayer);
        // Set before StartSinglePlayerGame so the match is built from the changed config.
        game.CurrentMatchConfig.UseTournamentSettings = true;
        game.StartSinglePlayerGame(0f, false);
        // A fixed 30 frames instead of StartMission's waiting loop; the assertion fails if the
        // mode's match is not Running by then.
        Engine.RunFrames(30);
        Level level = Level.Instance;
        Assert.Equal(GameState.Running, level.CurrentGameState);
        level.Player2.AI.Enabled = false;
        return level;
    }

    [Fact]
    public void ConquerableTowerSwitchesToThePlayerWhoseUnitsHoldItsArea()
    {
        Level level = StartMode(StartGame(), MatchScene.Domination, GameMode.Domination);
        Entity tower = level.EntitiesInPlay.Find(e => e.EntityId == "ud_7_04");
        // The conquerable tower ud_7_04 starts neutral.
        Assert.Equal(PlayerSlot.Neutral, tower.Model.PlayerSlotBelongingTo);

        // The tank lands at (0, −1.2); after 120 frames the tower must belong to Player1 and count
        // as its neutral building.
        Deploy(level, "ud_2", 0f, -1.2f);
        Engine.RunFrames(120);

        Assert.Equal(PlayerSlot.Player1, tower.Model.PlayerSlotBelongingTo);
        Assert.Equal(1, level.Player1.OwnedNeutralBuildingsCnt);
    }

    [Fact]
    public void ClockBoostsEnergyInTheLastMinuteAndGoesToOvertimeWhichTheNextBunkerDecides()
    {
        GameManager game = StartGame();
        Level level = StartMission(game);
        level.Player2.AI.Enabled = false;
        Text clock = UnityEngine.Object.FindObjectOfType<GameTimer>().TimeText;
        int boosts = 0;
        // Counts the energy-boost events raised during the match.
        level.OnEnergyIncrease += () => boosts++;

        // The clock is put 61 s before MatchScene.GameTime; 60 frames later it has crossed the
        // last-minute mark, and the event must have fired exactly once.
        level.SetGameTime(MatchScene.GameTime - 61f);
        Engine.RunFrames(60);
        Assert.Equal(1, boosts);
        level.LocalPlayer.SetEnergyPoints(0f);
        Engine.RunFrames(30);
        // From 0 to about 1.5 in 30 frames, against about 1 in 30 frames in the energy test:
        // regeneration runs 1.5 times as fast.
        Assert.InRange(level.LocalPlayer.CurrentEnergyPoints, 1.4f, 1.6f);

        // 0.05 s before the end; five frames carry the clock past it into Overtime with a fresh 59
        // to 60 s shown in red.
        level.SetGameTime(MatchScene.GameTime - 0.05f);
        Engine.RunFrames(5);
        Assert.Equal(GameState.Overtime, level.CurrentGameState);
        Assert.InRange(level.GameTimeLeft, 59f, 60f);
        Assert.Equal(Color.red, clock.color);

        Entity bunker = level.Player2.TowerEntities[0];
        // The bunker's whole health is taken at once.
        bunker.Model.AdjustHealth(-bunker.Model.CurrentHealth.AsFloat());
        Engine.RunFrames(5);
        // The first bunker destroyed in overtime ends the match for its destroyer.
        Assert.Equal(GameState.Over, level.CurrentGameState);
        Assert.Equal(MatchResultType.Win, game.LastMatchResult.Result);
        // Still 1: overtime raised no second boost.
        Assert.Equal(1, boosts);
    }

    [Fact]
    public void CardDraggedOntoTheOwnHalfDeploysItsUnitsThereAndTheHandCycles()
    {
        Level level = StartMission(StartGame());
        level.Player2.AI.Enabled = false;
        level.LocalPlayer.SetEnergyPoints(10f);
        PlayerCardsHandler hand = PlayerCardsHandler.Instance;
        GameObject card = hand.CardHandlers[0].gameObject;
        // The deck handler is a non-public field of PlayerCardsHandler, read by reflection to see
        // the hand and the previewed card.
        var deck = (PlayerDeckHandler)typeof(PlayerCardsHandler).GetField("PlayerDeckHandler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hand);
        // The card in slot 0 and the card previewed to replace it.
        string cardId = deck.PlayerHand[0], next = deck.PreviewedCard;
        int before = level.EntitiesInPlay.Count;

        Vector2 from = InputSimulator.ScreenPointOf(card);
        Vector2 to = Camera.main.WorldToScreenPoint(new Vector3(-3f, -6f, 0f));
        // The drag runs in six steps from the card's screen point to the screen point of world
        // (−3, −6) on the player's half.
        InputSimulator.Drag(from, to, 6);
        Engine.RunFrames(3);

        Assert.True(level.EntitiesInPlay.Count > before);
        Entity deployed = level.EntitiesInPlay[level.EntitiesInPlay.Count - 1];
        Assert.Equal(PlayerSlot.Player1, deployed.Model.PlayerSlotBelongingTo);
        // The unit lands within 1.5 of the drop's y.
        Assert.InRange(deployed.transform.position.y, -7.5f, -4.5f);
        Assert.Equal(cardId, deployed.EntityId);
        // The upper bound allows up to 0.3 energy regenerated in the three frames after paying.
        Assert.InRange(level.LocalPlayer.CurrentEnergyPoints, 10f - deployed.Model.EntityConfig.CPCost, 10.3f - deployed.Model.EntityConfig.CPCost);
        // Slot 0 is refilled by the previewed card, and the played card leaves the hand.
        Assert.Equal(next, deck.PlayerHand[0]);
        Assert.DoesNotContain(cardId, deck.PlayerHand);
    }

    [Fact]
    public void HeroEnergyFillsFromDamageToOwnBuildingsAndPlayingTheHeroUnitSpendsIt()
    {
        // The data's commander cd_0_001: own units receiving damage fill the hero energy; its third stage at full energy.
        Level level = StartMission(StartGame("cd_0_001"));
        level.Player2.AI.Enabled = false;
        Player player = level.LocalPlayer;
        // The hero mechanic must match the data's commander; the numbers below rest on it.
        Assert.IsType<HeroMechanicUnitsReceiveDamage>(player.HeroMechanic);
        Entity bunker = player.TowerEntities[0];

        bunker.Model.AdjustHealth(-10f);
        Engine.Frame();
        // 10 damage gives 20 hero energy, 2 per point of damage, shown as "20.0 %" after one
        // frame.
        Assert.Equal(20f, player.HeroEnergy, 3);
        Assert.False(player.CanPlayHeroUnit);
        Assert.Equal("20.0 %", IngameUI.Instance.PlayerCommanderDisplayHandler.heroPercentageTF.text);

        bunker.Model.AdjustHealth(-40f);
        // 40 more damage makes 50 in all, 100 hero energy at that rate; no frame runs before these
        // assertions, so the stage and CanPlayHeroUnit follow the health change at once.
        Assert.Equal(3, player.HeroUnitStage);
        Assert.True(player.CanPlayHeroUnit);

        // The unit id comes from the mechanic's current stage, stage 3 here.
        Entity hero = Deploy(level, player.HeroMechanic.HeroUnitForCurrentStage, -3f, -6f);
        Assert.Equal("ud_9", hero.EntityId);
        // Playing the hero unit spends all the hero energy.
        Assert.Equal(0f, player.HeroEnergy);
        Assert.True(player.HasHeroUnitOnField);
        Assert.False(player.CanPlayHeroUnit);
    }

    [Fact]
    public void StunFieldHoldsTheEnemyUnitsInItsAreaForTheStunsDuration()
    {
        Level level = StartMission(StartGame());
        level.Player2.AI.Enabled = false;
        // An enemy tank on the enemy half, given 60 frames to start walking.
        level.AddEntitiesForPlayerAtPos("ud_2", PlayerSlot.Player2, new Vector3(4.5f, 6f, 0f), 1);
        Entity tank = level.Player2.OwnedEntities.Find(e => e.EntityId == "ud_2");
        Engine.RunFrames(60);
        Assert.Equal(EntityActionState.Moving, tank.Model.CurrentActionState);

        // The stun field is dropped on the tank's current position.
        Deploy(level, "ud_7", tank.transform.position.x, tank.transform.position.y);
        // Up to 60 frames for the stun to take hold.
        for (int i = 0; i < 60 && !tank.Model.IsStunned; i++) Engine.Frame();
        Assert.True(tank.Model.IsStunned);
        Vector3 held = tank.transform.position;
        Engine.RunFrames(45);
        // Exact equality: the stunned tank does not move at all in 45 frames.
        Assert.Equal(held, tank.transform.position);

        Engine.RunFrames(30);
        Assert.False(tank.Model.IsStunned);
        // Thirty frames later the stun has worn off and the tank has walked on toward negative y,
        // the player's side.
        Assert.True(tank.transform.position.y < held.y);
    }

    [Fact]
    public void ConquestIsWonAtOnceByThePlayerHoldingAllThreeTowers()
    {
        GameManager game = StartGame();
        Level level = StartMode(game, MatchScene.Conquest, GameMode.Conquest);
        List<Entity> towers = level.EntitiesInPlay.FindAll(e => e.EntityId == "ud_7_04");
        // The conquest scene holds three conquerable towers.
        Assert.Equal(3, towers.Count);

        towers[0].Model.SwitchPlayer(PlayerSlot.Player1);
        towers[1].Model.SwitchPlayer(PlayerSlot.Player1);
        Engine.Frame();
        // Two of three towers do not end the match.
        Assert.Equal(GameState.Running, level.CurrentGameState);
        towers[2].Model.SwitchPlayer(PlayerSlot.Player1);
        // The third tower's switch ends it within one frame.
        Engine.Frame();

        Assert.Equal(GameState.Over, level.CurrentGameState);
        Assert.Equal(MatchResultType.Win, game.LastMatchResult.Result);
        Assert.Equal(3, game.LastMatchResult.LocalPlayerBattlePoints);
    }

    [Fact]
    public void HeroUnitDeploysFromThePortraitDraggedOntoTheMap()
    {
        Level level = StartMission(StartGame("cd_0_001"));
        level.Player2.AI.Enabled = false;
        Player player = level.LocalPlayer;
        // Full hero energy set directly, without damage.
        player.SetHeroEnergy(100f);
        int before = level.EntitiesInPlay.Count;

        GameObject portrait = IngameUI.Instance.PlayerCommanderDisplayHandler.HeroUnitSprite.gameObject;
        // The portrait is dragged in six steps onto world (−3, −6).
        InputSimulator.Drag(InputSimulator.ScreenPointOf(portrait), Camera.main.WorldToScreenPoint(new Vector3(-3f, -6f, 0f)), 6);
        Engine.RunFrames(3);

        Entity hero = level.EntitiesInPlay[level.EntitiesInPlay.Count - 1];
        Assert.Equal(before + 1, level.EntitiesInPlay.Count);
        Assert.Equal("ud_9", hero.EntityId);
        Assert.Equal(PlayerSlot.Player1, hero.Model.PlayerSlotBelongingTo);
        Assert.Equal(0f, player.HeroEnergy);
        Assert.True(player.HasHeroUnitOnField);
    }

    [Fact]
    public void ConquestTowerTakenByTheEnemyCountsDownForItsFormerOwner()
    {
        Level level = StartMode(StartGame(), MatchScene.Conquest, GameMode.Conquest);
        // x == 0 selects the middle tower.
        Entity tower = level.EntitiesInPlay.Find(e => e.EntityId == "ud_7_04" && e.transform.position.x == 0f);
        Deploy(level, "ud_2", 0f, -1.2f);
        // Up to 300 frames until Player1 holds a neutral building.
        for (int i = 0; i < 300 && level.Player1.OwnedNeutralBuildingsCnt == 0; i++) Engine.Frame();
        Assert.Equal(PlayerSlot.Player1, tower.Model.PlayerSlotBelongingTo);
        Assert.Equal(1, level.Player1.OwnedNeutralBuildingsCnt);

        // The player's tank falls and enemy tanks hold the tower's area: it goes neutral, then to the enemy.
        level.Player1.OwnedEntities.Find(e => e.EntityId == "ud_2").Model.AdjustHealth(-10000f);
        // An enemy tank at (0, 1.2), mirroring the player's drop across the tower.
        level.AddEntitiesForPlayerAtPos("ud_2", PlayerSlot.Player2, new Vector3(0f, 1.2f, 0f), 1);
        // Up to 600 frames for the tower to pass through neutral to Player2.
        for (int i = 0; i < 600 && tower.Model.PlayerSlotBelongingTo != PlayerSlot.Player2; i++) Engine.Frame();

        Assert.Equal(PlayerSlot.Player2, tower.Model.PlayerSlotBelongingTo);
        Assert.Equal(0, level.Player1.OwnedNeutralBuildingsCnt);
        Assert.Equal(1, level.Player2.OwnedNeutralBuildingsCnt);
        // Losing a conquest tower moves the counts but does not end the match.
        Assert.Equal(GameState.Running, level.CurrentGameState);
    }

    /// <summary>A building taken as in play: the player's damage brings its health to nothing.</summary>
    static void Take(Entity building, PlayerSlot slot)
    {
        // The dealer is reported before the health reaches zero, so the destruction is credited to
        // that slot.
        building.SendPlayerDealingDamage(slot);
        building.Model.AdjustHealth(-building.Model.CurrentHealth.AsFloat());
        // One frame for ownership and points to follow the destruction.
        Engine.Frame();
    }

    [Fact]
    public void DominationLaserTowersFightTheDarkTowerGoesToThePlayerHoldingBothAndThePointsFollowEachChange()
    {
        Level level = StartMode(StartGame(), MatchScene.Domination, GameMode.Domination);
        Entity laserL = level.EntitiesInPlay.Find(e => e.EntityId == "ud_7_02_1");
        Entity laserR = level.EntitiesInPlay.Find(e => e.EntityId == "ud_7_02_2");
        Entity dark = level.EntitiesInPlay.Find(e => e.EntityId == "ud_7_01");
        Engine.RunFrames(30);   // the buildings' deploy time
        // Neutral, the towers hold fire; a laser tower taken by Player1 unhides and fires at the enemies in its range,
        // here the still neutral dark tower beside it.
        Take(laserL, PlayerSlot.Player1);
        // Taking one laser tower gives Player1 1 battle point.
        Assert.Equal(1, level.Player1.BattlePointsCount);
        // Up to 300 frames until the laser's fire has hurt the dark tower; the laser itself stays
        // at full health.
        for (int i = 0; i < 300 && dark.Model.HasMaxHealth; i++) Engine.Frame();
        Assert.Equal(EntityActionState.Attacking, laserL.Model.CurrentActionState);
        Assert.True(laserL.Model.HasMaxHealth);
        Assert.False(dark.Model.HasMaxHealth);
        Assert.Equal(PlayerSlot.Neutral, dark.Model.PlayerSlotBelongingTo);

        Take(laserR, PlayerSlot.Player1);
        Assert.Equal(PlayerSlot.Player1, dark.Model.PlayerSlotBelongingTo);
        Assert.Contains(dark, level.Player1.BaseEntitites);
        // Both lasers and the dark tower that followed them make 3 buildings and 3 points.
        Assert.Equal(3, level.Player1.OwnedNeutralBuildingsCnt);
        Assert.Equal(3, level.Player1.BattlePointsCount);
        // Holding the dark tower opens its drop zone to the local player.
        Assert.True(GameObject.Find("DropZoneDarkTower").GetComponent<DropZone>().LocalPlayerCanDropHere);

        // The enemy takes a laser back: Player1 loses it, and the dark tower, its lasers split, goes neutral.
        Take(laserL, PlayerSlot.Player2);
        // With the lasers split between the players, the dark tower goes back to neutral and each
        // side keeps one building and one point.
        Assert.Equal(PlayerSlot.Neutral, dark.Model.PlayerSlotBelongingTo);
        Assert.Equal(1, level.Player1.OwnedNeutralBuildingsCnt);
        Assert.Equal(1, level.Player2.OwnedNeutralBuildingsCnt);
        Assert.Equal(1, level.Player1.BattlePointsCount);
        Assert.Equal(1, level.Player2.BattlePointsCount);
    }

    [Fact]
    public void FallenHeadquartersLosesTheMatchWhateverItsSideHeld()
    {
        GameManager game = StartGame();
        Level level = StartMode(game, MatchScene.Domination, GameMode.Domination);
        Engine.RunFrames(30);
        Take(level.EntitiesInPlay.Find(e => e.EntityId == "ud_7_02_1"), PlayerSlot.Player1);
        Take(level.EntitiesInPlay.Find(e => e.EntityId == "ud_7_02_2"), PlayerSlot.Player1);
        Take(level.Player2.TowerEntities[0], PlayerSlot.Player1);
        // Two lasers, the dark tower that follows them and the enemy bunker make 4 points.
        Assert.Equal(4, level.Player1.BattlePointsCount);

        // Player2 destroys Player1's headquarters.
        Take(level.Player1.MainBase, PlayerSlot.Player2);
        Engine.RunFrames(5);

        Assert.Equal(GameState.Over, level.CurrentGameState);
        Assert.Equal(MatchResultType.Lose, game.LastMatchResult.Result);
        // The 4 points held before count for nothing: the local player ends with 0, the other with
        // 3.
        Assert.Equal(0, game.LastMatchResult.LocalPlayerBattlePoints);
        Assert.Equal(3, game.LastMatchResult.OtherPlayerBattlePoints);
    }
}
