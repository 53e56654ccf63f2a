/*
 * Runs one match scene as a singleton: it builds players, buildings and drop zones, runs the match
 * clock and state machine, and turns local card input into spawned units. Awake subscribes to
 * player-count changes, and Start sets WaitingForPlayers. OnSyncedStart creates every collection,
 * the stopwatch and the prefab cache. When the required player count is reached,
 * HandleAllPlayersJoined spawns neutral elements, players and base buildings, then sets
 * ReadyForMatchStart, and the next synced tick calls StartMatch. Each later synced tick updates
 * both players and the stopwatch; time-up leads to overtime or EndMatch. Local tap or drag input
 * checks positions and energy, shows ghosts and hands the card to LocalPlayerInputHandler, while
 * AddEntitiesForPlayerAtPos does the synced spawning and removes the ghosts.
 */
using GameSparks.Core;
using TrueSync;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

/// <summary>
/// Derives from TrueSyncBehaviour, so OnSyncedStart and OnSyncedUpdate run on the synced simulation
/// tick, while Awake, Start and Update run on Unity's per-frame loop.
/// </summary>
public class Level : TrueSyncBehaviour {

	private const string LOG_TAG = "Level";

    /// <summary>
    /// Tolerance used by DropEntitiesHeldByPlayer. If energy is short of the held cost by no more
    /// than this, the drop waits for energy instead of failing. Example with cost 4: energy 3.6
    /// gives 4.1, which is not below 4, so it waits; energy 3.4 gives 3.9, which is below 4, so it
    /// fails.
    /// </summary>
    private const float WAIT_FOR_ENERGY_RANGE = 0.5f;

    /// <summary>
    /// Every event starts with an empty delegate, so the class can raise it without checking for
    /// null even when nobody has subscribed.
    /// </summary>
    public event System.Action OnUnitDroppedSuccessful = delegate { };
    public event System.Action OnUnitDroppedFailed = delegate { };
    public event System.Action<List<string>, int> OnCardsPlayedSuccessfull = delegate { };
    public event System.Action<bool> OnCardsPlayedUnsuccessfull = delegate { };
    public event System.Action OnNotEnoughEnegry = delegate { };
    public event System.Action<float> OnGameTimeChanged = delegate { };
    public event System.Action<GameState> OnGameStateChanged = delegate { };
    public event System.Action OnMatchBegan = delegate { };
    public event System.Action<int, int> OnMatchEnded = delegate { };
    public event System.Action OnPlayersCreated = delegate { };
    public event System.Action<int, int> OnEntitiesInHandAmountChanged = delegate { };
    public event System.Action<int, int> OnCardsSelectedAmountChanged = delegate { };
    public event System.Action OnInitFinished = delegate { };
    public event System.Action OnOvertimeBegan = delegate { };
    public event System.Action<PlayerSlot, string, int> OnSyncedPlayerUsedCard = delegate { };
    public event System.Action<Entity, Entity> OnEntityCreated = delegate { };
    public event System.Action<float> OnPlayTimeChanged = delegate { };
    public event System.Action OnShieldPlayed = delegate { };
    public event System.Action<PlayerSlot, int> OnPlayerMessage = delegate { };

    /// <summary>
    /// Assigned in Awake, so the most recently awakened Level is the one other code reaches through
    /// Instance.
    /// </summary>
    private static Level _instance;

    public MatchDefinition MatchDefinition;

    public BattlePointCalculatorType BattlePointCalculatorType;

    /// <summary>
    /// Created in HandleAllPlayersJoined and null before then. EndMatch only uses it when both
    /// players are still in the game.
    /// </summary>
    private BattlePointHandler BattlePointHandler;

    /// <summary>
    /// Filled in HandleAllPlayersJoined in PlayerConfigs order, while GetPlayerForSlot indexes it
    /// by the slot's integer value. PlayerConfigs position i must therefore hold the config of the
    /// slot whose value is i.
    /// </summary>
    public List<Player> Players;

    /// <summary>
    /// Filled through SetPlayerLevel and SetPlayerHeroId and read once per slot in
    /// CreatePlayerForPos. A slot without an entry gets level 1 and an empty hero id.
    /// </summary>
    public Dictionary<PlayerSlot, int> SyncedPlayerLevels;
    public Dictionary<PlayerSlot, string> SyncedPlayerHeroIds;
    public List<BaseBuildingPosition> NeutralPlayerBuildings;
    /// <summary>
    /// Neutral building entities keyed by their position definition Id, rebuilt by
    /// CreateNeutralElements so that dependencies between neutral buildings can be resolved by Id.
    /// </summary>
    private Dictionary<string, Entity> NeutralEntities;
    /// <summary>
    /// Searched by Id for the entry matching each neutral building, plus one entry with the Id
    /// "dropblock" whose linked zones are registered without an owning entity.
    /// </summary>
    public List<DropZoneDefinition> NeutralDropZones;

    public List<PlayerConfig> PlayerConfigs;

    public Camera CamPlayer1;
    public Camera CamPlayer2;
    public Camera MainCamera;

    public SpawnFormationsLevelDefinition Formations;
    /// <summary>
    /// Only its collider bounds are used: any point inside them is a valid spell target in
    /// HandleClicked.
    /// </summary>
    public DropZone TotalLevelDimensions;

    public static Level Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Update adds frame time and OnSyncedUpdate resets it to zero, so it measures how long the
    /// synced tick has been silent; once it exceeds ReconnectThreshold the state switches to
    /// Reconnect.
    /// </summary>
    public float TimeSinceLastSync;
    public float ReconnectThreshold;
    /// <summary>
    /// Holds Running or Overtime while the state is Reconnect, so that the same state can be
    /// restored when synced ticks resume.
    /// </summary>
    private GameState GameStateBeforeReconnect;

    public Player Player1
    {
        get { return Players[0]; }
    }

    public Player Player2
    {
        get { return Players[1]; }
    }

    /// <summary>
    /// Resolved through GetPlayerForSlot with the local faction, so it returns null for the Neutral
    /// slot and needs Players to be populated.
    /// </summary>
    public Player LocalPlayer
    {
        get { return GetPlayerForSlot(GameManager.Instance.PlayerFaction); }
    }

    public Player OtherPlayer
    {
        get { return GetPlayerForSlot(Player.GetEnemySlotForSlot(GameManager.Instance.PlayerFaction)); }
    }

    public string ArenaName
    {
        get { return GameManager.Instance.ArenaName; }
    }

    public int NumberOfPlayers
    {
        get { return PlayerConfigs.Count; }
    }

    /// <summary>
    /// Match length in seconds. StartMatch turns -1 into infinity, and HandleGameTimeUp replaces it
    /// with overTime when overtime starts.
    /// </summary>
    public float GameTime;

    /// <summary>
    /// Example: GameTime 180 with 45 seconds elapsed gives 135; with an infinite GameTime it stays
    /// infinite, so the time-based energy bonus never applies.
    /// </summary>
    public float GameTimeLeft
    {
        get { return this.GameTime - this.GameWatch.TimePassedSinceStart;  }
    }

    [SerializeField]
    private float overTime;
    private bool overTimeActive;

    /// <summary>
    /// Holds entities that were not created in the HeldByPlayer state. SetupEntity adds them, and
    /// they remove themselves through their OnRemove or OnInstantDestroy events.
    /// </summary>
    public List<Entity> EntitiesInPlay;
    /// <summary>
    /// Units spawned under the card being dragged. They are created HeldByPlayer, so they are never
    /// in EntitiesInPlay, and ClearHeldEntities only drops the references, not the objects.
    /// </summary>
    public List<Entity> EntitiesHeldByLocalPlayer;
    /// <summary>
    /// Local placeholders shown after a card is played, until the synced spawn in
    /// AddEntitiesForPlayerAtPos calls DestroyGhosts. Both tap ghosts and successfully dropped held
    /// units end up here.
    /// </summary>
    public List<Entity> GhostsForLocalPlayer;
    /// <summary>
    /// Used by the tap-to-place flow; SelectCardForLocalPlayer clears it before adding, so it holds
    /// at most one card id.
    /// </summary>
    public List<string> CardsSelectedByLocalPlayer;
    /// <summary>
    /// One card id per AddEntityForPlayerInHand call, passed to OnCardsPlayedSuccessfull after a
    /// successful drag drop.
    /// </summary>
    private List<string> CardsDraggedByLocalPlayer;
    public int SyncedArenaLevel;
    /// <summary>
    /// Sum of the CPCost of every card added to the hand since the last ClearHeldEntities; it is
    /// compared against the local player's energy when dropping.
    /// </summary>
    private int TotalCostsForCardsInHand;

    private Warzone.System.Stopwatch GameWatch;

    /// <summary>
    /// Copy of GameTimeLeft written on every running synced tick.
    /// </summary>
    public float _gameTimeLeft;
    private GameState _currentGameState;
    /// <summary>
    /// The setter raises OnGameStateChanged on every assignment, including one that repeats the
    /// current value.
    /// </summary>
    public GameState CurrentGameState
    {
        get { return _currentGameState; }
        set { _currentGameState = value; this.OnGameStateChanged(_currentGameState); }
    }

    public PlayerGlobalInputHandler LocalPlayerInputHandler;
    public event System.Action OnLocalPlayerInputHandlerRegistered = delegate { };

    /// <summary>
    /// Caches prefab assets loaded from Resources, keyed by prefab id; it holds the loaded prefabs,
    /// not spawned instances.
    /// </summary>
    public Dictionary<string, GameObject> EntityPool;

    public List<DropZone> DropZones;

    /// <summary>
    /// Set as the last step of HandleAllPlayersJoined; OnSyncedUpdate starts the match when this is
    /// true and the state is still WaitingForPlayers.
    /// </summary>
    private bool ReadyForMatchStart;

    public bool IsTutorialMatch;

    public event System.Action OnEnergyIncrease = delegate { };
    /// <summary>
    /// Threshold in seconds of remaining time. The first OnGameTimeChanged value below it grants
    /// both players a one-time energy generation bonus.
    /// </summary>
    public float EnergyGainTime = 60;

    /// <summary>
    /// When true, SetPlayerLevel, SetSyncedArenaLevel, GetBaseBuildingLevelForPlayer and
    /// AddEntitiesForPlayerAtPos replace the given or card levels with global tournament values.
    /// </summary>
    private bool UseTournamentSettings
    {
        get { return GameManager.Instance.CurrentMatchConfig.UseTournamentSettings;  }
    }

    private List<int> TournamentUnitLevelsPerRarity
    {
        get { return GlobalAppData.instance.globalVariableDictionary.GetUnitTournamentLevelsPerRarity();  }
    }

    private int TournamentPlayerLevel
    {
        get { return GlobalAppData.instance.globalVariableDictionary.GetTournamentPlayerLevel();  }
    }

    private int TournamentArenaLevel
    {
        get { return GlobalAppData.instance.globalVariableDictionary.GetTournamentArenaLevel();  }
    }

    /// <summary>
    /// Held entities decide first: the result is true only if every held entity is a Spell, so held
    /// [Spell, Ground] gives false. With nothing held, the loop returns on its first pass, so only
    /// the first selected card's entity type decides. With neither held nor selected cards, the
    /// result is false.
    /// </summary>
    public bool PlayerIsHoldingSpell
    {
        get
        {
            // if player is currently holding a spell for dragging or click-and-set
            if (this.EntitiesHeldByLocalPlayer.Count > 0)
            {
                bool foundSpell = true;
                foreach (var cardInHand in this.EntitiesHeldByLocalPlayer)
                {
                    if (cardInHand.Model.EntityConfig.EntityType != EntityType.Spell)
                    {
                        foundSpell = false;
                    }
                }
                return foundSpell;
            }
            // on mobile tap and not drag the cards
            if (this.CardsSelectedByLocalPlayer.Count > 0)
            {
                foreach(var selectedCard in this.CardsSelectedByLocalPlayer)
                {
                    bool foundSpell = true;
                    var selectedCardData = GlobalAppData.instance.unitsDictionary[selectedCard];
                    if (selectedCardData.entityType != "Spell")
                    {
                        foundSpell = false;
                    }
                    return foundSpell;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Runs before Start, so the player-count subscription is in place before GameManager is told
    /// the scene loaded. The synced level and hero dictionaries exist from here on, ahead of
    /// OnSyncedStart.
    /// </summary>
    private void Awake()
    {
        _instance = this;
        GameManager.Instance.OnPlayerInMatchCountChanged += HandlePlayerCountChanged;
        this.OnMatchBegan += AlmeliaDDNAManager.OnMatchBegan;
        this.OnMatchEnded += AlmeliaDDNAManager.OnMatchEnded;

        this.SyncedPlayerLevels = new Dictionary<PlayerSlot, int>();
        this.SyncedPlayerHeroIds = new Dictionary<PlayerSlot, string>();
    }

    /// <summary>
    /// GameManager unsubscription and the scene-unloaded notice only happen while GameManager still
    /// exists. Players are destroyed and the energy handler is removed either way.
    /// </summary>
    private void OnDestroy()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.OnPlayerInMatchCountChanged -= HandlePlayerCountChanged;
            GameManager.Instance.HandleMatchSceneUnloaded();
            this.OnMatchBegan -= AlmeliaDDNAManager.OnMatchBegan;
        }

        this.Players.ForEach(x => x.Destroy());
        this.OnGameTimeChanged -= CheckAndApplyForAddedEnergy;
    }

    /// <summary>
    /// WaitingForPlayers is the state that OnSyncedUpdate checks before calling StartMatch.
    /// Preloading is subscribed to run once the players exist.
    /// </summary>
    public void Start()
    {
        this.CurrentGameState = GameState.WaitingForPlayers;
        GameManager.Instance.HandleMatchSceneLoaded();
        this.OnPlayersCreated += PreloadPlayerUnits;
    }

    /// <summary>
    /// Every collection used by HandleAllPlayersJoined, the drop logic and GetEntityPrefab is
    /// created here, so those paths need this to have run first. OnInitFinished is raised last,
    /// after all setup and subscriptions.
    /// </summary>
    public override void OnSyncedStart()
    {
        this.EntitiesInPlay = new List<Entity>();
        // Unity's time scale is global, so a value left over from elsewhere would otherwise carry
        // into the match.
        Time.timeScale = 1;
        this.GameWatch = new Warzone.System.Stopwatch();
        this.EntityPool = new Dictionary<string, GameObject>();
        this.Players = new List<Player>();

        SeededRandomizer.Instance.CreateAndSyncSeed();
        PhotonViewIdGenerator.Setup(2, 10000);
        InputHandler.Instance.OnStopDragging += HandleStopDragging;

        EntitiesHeldByLocalPlayer = new List<Entity>();
        GhostsForLocalPlayer = new List<Entity>();
        CardsSelectedByLocalPlayer = new List<string>();
        CardsDraggedByLocalPlayer = new List<string>();

        this.DropZones = new List<DropZone>();

        TrueSyncManager.instance.OnPlayerDisconnected += HandlePlayerDroppedFromTruesync;
        // CheckAndApplyForAddedEnergy removes itself after its first success, so this subscription
        // grants the bonus at most once per match.
        this.OnGameTimeChanged += CheckAndApplyForAddedEnergy;

        OnInitFinished();
    }

/// <summary>
/// Marks both players out of the game, so EndMatch skips the battle-point recalculation and keeps
/// the 3/0 result that HandlePlayerLeft assigns.
/// </summary>
private void HandlePlayerDroppedFromTruesync()
    {
        Level.Instance.Player1.InGame = false;
        Level.Instance.Player2.InGame = false;
        Level.Instance.HandlePlayerLeft();
    }

    /// <summary>
    /// Treats the enemy as the one who left. While the local Photon client is connected, the local
    /// player gets 3 battle points and the other 0; otherwise the scores are reversed. EndMatch
    /// runs only if the match is not already Over, so calling this after the end does not end the
    /// match twice.
    /// </summary>
    public void HandlePlayerLeft()
    {
        var enemyPlayerSlot = Player.GetEnemySlotForSlot(GameManager.Instance.PlayerFaction);
        var leftPlayer = GetPlayerForSlot(enemyPlayerSlot);
        leftPlayer.InGame = false;
        var connected = (PhotonNetwork.connectionState == ConnectionState.Connected);
        this.LocalPlayer.BattlePointsCount = connected ? 3 : 0;
        this.OtherPlayer.BattlePointsCount = connected ? 0 : 3;
        if (this.CurrentGameState != GameState.Over)
        {
            EndMatch();
        }
    }

    /// <summary>
    /// The first pass spawns each neutral building at its position with SyncedArenaLevel, stores it
    /// by Id and registers the drop zones linked to it. Neutral entities have no owning player, so
    /// no energy is charged.
    /// </summary>
    private void CreateNeutralElements()
    {
		if(this.NeutralPlayerBuildings == null)
        {
            return;
        }
        this.NeutralEntities = new Dictionary<string, Entity>();
        foreach(var posDef in this.NeutralPlayerBuildings)
        {
            var entity = AddEntityForPlayerAtPos(posDef.EntityId, PlayerSlot.Neutral, posDef.Location, this.SyncedArenaLevel, posDef.AdditionalDataCollection);
            this.NeutralEntities.Add(posDef.Id, entity);
			var searchPredicate = new Predicate<DropZoneDefinition>(x =>  { return x.Id == posDef.Id; } );
			var dropzone = this.NeutralDropZones.Find(searchPredicate);
            if (dropzone.LinkedDropZones != null)
            {
                foreach (var linkedDropZone in dropzone.LinkedDropZones)
                {
					linkedDropZone.SetupForEntity(entity);
					this.DropZones.Add(linkedDropZone);
                }
            }
        }

        // Runs as a second pass because a building may depend on one defined later in the list, so
        // every neutral entity must exist before Ids are resolved into references.
        foreach (var posDef in this.NeutralPlayerBuildings)
        {
            if (posDef.PlayerSideEntityDependencies != null)
            {
                var entity = this.NeutralEntities[posDef.Id];
                entity.Model.PlayerSideDependentEntities = new List<Entity>();
                foreach (var playerSideDependencystring in posDef.PlayerSideEntityDependencies)
                {
                    entity.Model.PlayerSideDependentEntities.Add(this.NeutralEntities[playerSideDependencystring]);
                }
            }
        }

		// The drop block's linked zones are set up with a null entity and still added to
		// DropZones, so they take part in drop checks without belonging to any building.
		var dropBlockData = new Predicate<DropZoneDefinition>(x =>  { return x.Id == "dropblock"; } );
		var dropBlock = this.NeutralDropZones.Find(dropBlockData);

		// Returning here only skips the drop block zones; all neutral buildings have already been
		// created.
		if(dropBlock.LinkedDropZones == null)
		{
			return;
		}

		foreach (var linkedDropBlockZone in dropBlock.LinkedDropZones)
		{
			linkedDropBlockZone.SetupForEntity(null);
			this.DropZones.Add(linkedDropBlockZone);
		}
    }

    /// <summary>
    /// Neutral elements are spawned before any player exists, which works because GetPlayerForSlot
    /// returns null for Neutral. Each player's base buildings are spawned right after that player
    /// is added. OnPlayersCreated is raised only after both players exist, because preloading reads
    /// LocalPlayer. ReadyForMatchStart is set last, so StartMatch cannot run with half-built state.
    /// </summary>
    private void HandleAllPlayersJoined()
    {
        this.SwitchToLocalPlayerCamera();
        this.CreateNeutralElements();

        for (int i = 0; i < NumberOfPlayers; i++)
        {
            var player = CreatePlayerForPos(i);
            this.Players.Add(player);
            CreateBaseEntitiesForPlayer(player);
        }

        // Starts the chain intro screen, then camera zoom-in, then gameplay UI; each step is
        // triggered by the previous one's finished event.
        PlayIntroAnimation();

        OnPlayersCreated();

        this.MatchDefinition.Setup(this.Player1, this.Player2);
        this.MatchDefinition.OnImmediateWinConditionFullfilled += HandleImmediateWinConditionFullfilled;
        this.MatchDefinition.OnOvertimeWinConditionFullfilled += HandleOvertimeWinConditionFullfilled;
        this.BattlePointHandler = new BattlePointHandler();
        this.BattlePointHandler.Setup(this.BattlePointCalculatorType);
        this.ReadyForMatchStart = true;
    }

    /// <summary>
    /// Each handler in this chain unsubscribes itself when it fires, so running the chain again
    /// does not stack duplicate callbacks.
    /// </summary>
    private void PlayIntroAnimation()
    {
        MatchIntroScreenHandler.Instance.Setup(GameManager.Instance.LocalPlayerUserName, GameManager.Instance.CurrentMatchConfig.EnemyInfo.Name, this.ArenaName);
        MatchIntroScreenHandler.Instance.OnAnimationFinished += PlayCameraAnimation;
        MatchIntroScreenHandler.Instance.StartAnimation();
    }

    private void PlayCameraAnimation()
    {
        MatchIntroScreenHandler.Instance.OnAnimationFinished -= PlayCameraAnimation;
        InGameCameraController.Instance.OnZoomInAnimationFinished += HandleZoomInFinished;
        InGameCameraController.Instance.PlayZoomIn();
    }

    private void HandleZoomInFinished()
    {
        InGameCameraController.Instance.OnZoomInAnimationFinished -= HandleZoomInFinished;
        // Tutorial matches keep the gameplay UI hidden after the zoom-in.
        if (!this.IsTutorialMatch)
        {
            IngameUI.Instance.SetPlayerUIVisibility(true, true);
            IngameUI.Instance.SetTimerVisibility(true);
            IngameUI.Instance.SetEnergyBarVisibility(true);
            IngameUI.Instance.SetEnemyCommanderVisState(true);
            IngameUI.Instance.SetBattlePointerVisibility(true);
        }
    }

    /// <summary>
    /// Keeps only the handler for the local faction. In single player every handler is accepted, so
    /// the last one registered wins.
    /// </summary>
    public void RegisterPlayerInputHandler(PlayerGlobalInputHandler handler)
    {
        if (GameManager.Instance == null)
        {
            return;
        }
        if ((handler.PlayerSlot == GameManager.Instance.PlayerFaction) || GameManager.IsSinglePlayer)
        {
            this.LocalPlayerInputHandler = handler;
            this.OnLocalPlayerInputHandlerRegistered();
        }
    }

    /// <summary>
    /// The config handed to Player.Setup carries the default energy production and, in single
    /// player, the AI type for position 1. Level and hero id come from the synced dictionaries when
    /// present; otherwise they are 1 and empty.
    /// </summary>
    private Player CreatePlayerForPos(int pos)
    {
        PlayerConfig playerConfig = this.PlayerConfigs[pos];
        playerConfig.EnergyGenSpeedBase = GlobalAppData.instance.globalVariableDictionary.GetDefaultPlayerEnergyProduction();

        if (GameManager.IsSinglePlayer && pos == 1)
        {
            playerConfig.Type = PlayerType.AI;
        }
        int playerLevel = 1;
        string playerHeroId = string.Empty;
        Player newPlayer = new Player();
        if (SyncedPlayerLevels.ContainsKey(playerConfig.Slot))
        {
            playerLevel = SyncedPlayerLevels[playerConfig.Slot];
        }
        if (SyncedPlayerHeroIds.ContainsKey(playerConfig.Slot))
        {
            playerHeroId = SyncedPlayerHeroIds[playerConfig.Slot];
        }
        newPlayer.Setup(playerConfig, playerLevel, playerHeroId);
        return newPlayer;
    }

    /// <summary>
    /// Finds the config whose PlayerId equals the slot's name, then spawns each base building at
    /// the arena building level. It registers the drop zones whose definition Id matches that
    /// building position, each linked to the new entity.
    /// </summary>
    private void CreateBaseEntitiesForPlayer(Player player)
    {
        var playerSideConfig = this.PlayerConfigs.Find(x => x.PlayerId == player.Slot.ToString());
        var arenaBuildingLevel = GetBaseBuildingLevelForPlayer(player);
        foreach (var buildingPos in playerSideConfig.BaseBuildingPositions)
        {
            string referenceId = buildingPos.EntityId;
            var entity = AddEntityForPlayerAtPos(referenceId, player.Slot, buildingPos.Location, arenaBuildingLevel, buildingPos.AdditionalDataCollection);

			var data = new Predicate<DropZoneDefinition>(x =>  { return x.Id == buildingPos.Id; } );
			var dropzone = playerSideConfig.DropZones.Find(data);

            if (dropzone.LinkedDropZones != null)
            {
                foreach (var linkedDropZone in dropzone.LinkedDropZones)
                {
					linkedDropZone.SetupForEntity(entity);
					this.DropZones.Add(linkedDropZone);
                }
            }
        }
    }

    /// <summary>
    /// Tournament matches use the global tournament arena level; otherwise the synced arena level
    /// applies. The player argument does not change the result.
    /// </summary>
    private int GetBaseBuildingLevelForPlayer(Player player)
    {
        if(this.UseTournamentSettings)
        {
            return this.TournamentArenaLevel;
        }
        return this.SyncedArenaLevel;
    }

    /// <summary>
    /// Match setup runs only when the count equals exactly 1 in single player or 2 in multiplayer;
    /// any other count is ignored.
    /// </summary>
    private void HandlePlayerCountChanged(int newPlayerCount)
    {
        if (GameManager.IsSinglePlayer)
        {
            if (newPlayerCount == 1)
            {
                this.HandleAllPlayersJoined();
            }
        }
        else
        {
            if (newPlayerCount == 2)
            {
                this.HandleAllPlayersJoined();
            }
        }
    }

    /// <summary>
    /// Only a Player2 client swaps cameras; Player1 keeps the camera setup the scene starts with.
    /// </summary>
    public void SwitchToLocalPlayerCamera()
    {
        if (GameManager.Instance)
        {
            if (GameManager.Instance.PlayerFaction == PlayerSlot.Player2)
            {
                this.CamPlayer1.gameObject.SetActive(false);
                this.CamPlayer2.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Called once, from the first synced tick after setup, because setting Running stops the
    /// WaitingForPlayers check from matching again. The initial time events are raised so listeners
    /// show the full time before the first tick advances the stopwatch.
    /// </summary>
    private void StartMatch()
    {
        if (!GameManager.DEBUG_TutorialFinished)
        {
            var tutorialMatchIds = new List<string>() { "m_00_001", "m_00_002", "m_00_003", "m_00_004" };
            if (tutorialMatchIds.Contains(GameManager.Instance.CurrentMatchConfig.MissionId))
            {
                GameManager.Instance.FireTutorialMatchStart(GameManager.Instance.CurrentMatchConfig.MissionId);
            }
        }
        Debug.Log("Starting Match");
        this.CurrentGameState = GameState.Running;
        if (this.GameTime == -1)
        {
            this.GameTime = float.PositiveInfinity;
        }
        this.GameWatch.Start(GameTime);
        this.GameWatch.OnTimeIsUp += HandleGameTimeUp;
        OnGameTimeChanged(GameTimeLeft);
        this.OnPlayTimeChanged(GameWatch.TimePassedSinceStart);
        this.OnMatchBegan();
    }

    /// <summary>
    /// Battle points are recalculated only when both players are still present, so a forfeit keeps
    /// the score set by HandlePlayerLeft. The outcome is stored before rewards, challenge status or
    /// trophies are adjusted. OnMatchEnded reports Player1 then Player2 points, not local then
    /// other.
    /// </summary>
    public void EndMatch()
    {
        GameManager gameManager = GameManager.Instance;
        Debug.Log("EndMatch has been called");
        if (this.Player1.InGame && this.Player2.InGame)
        {
            this.BattlePointHandler.UpdatePlayerBattlePoints();
        }
        this.DetermineOutcome();
        gameManager.ListMatchReward();
        if (gameManager.CurrentMatchConfig.MatchType == MatchType.Challenge) {
            // look up challenge to see if we just won it
            BackendManager backendManager = BackendManager.Instance;
            CurrentChallengeEvent currentChallenge = backendManager.MyChallengeManager.GetCurrentChallenge();
            if (currentChallenge != null) {
                gameManager.AdjustChallengeStatus(currentChallenge.challengeInstanceID);
            } else {
                Debug.LogError("No current challenge.");
            }
        } else {
            gameManager.AdjustPlayerTrophiesIfNecessary();
        }
        // The guard stops a redundant OnGameStateChanged when a leave path already set Over.
        if (this.CurrentGameState != GameState.Over)
        {
            Debug.Log("Match Over");
            this.CurrentGameState = GameState.Over;
        }

        InGameCameraController.Instance.PlayZoomOut();
        IngameUI.Instance.SetPlayerUIVisibility(false, false);
        IngameUI.Instance.SetTimerVisibility(false);
        IngameUI.Instance.SetEnergyBarVisibility(false);
        IngameUI.Instance.SetEnemyCommanderVisState(false);
        IngameUI.Instance.SetBattlePointerVisibility(false);

        this.OnMatchEnded(this.Player1.BattlePointsCount, this.Player2.BattlePointsCount);
        if (!GameManager.DEBUG_TutorialFinished)
        {
            var tutorialMatchIds = new List<string>() { "m_00_001", "m_00_002", "m_00_003", "m_00_004" };
            if (tutorialMatchIds.Contains(gameManager.CurrentMatchConfig.MissionId))
            {
                gameManager.FireTutorialMatchEnd(gameManager.CurrentMatchConfig.MissionId);
            }
        }
    }

    /// <summary>
    /// Later checks override earlier ones. If the other player left with a score of 3 to 0,
    /// EnemyLeftMatch is replaced by Win. With equal points and both players present the result
    /// stays Draw and PlayerWon stays false. With equal points after the other player left, the
    /// result is EnemyLeftMatch with PlayerWon true.
    /// </summary>
    private void DetermineOutcome()
    {
        bool localPlayerWon = false;
        MatchResultType matchResult = MatchResultType.Draw;
        if (!this.OtherPlayer.InGame)
        {
            localPlayerWon = true;
            matchResult = MatchResultType.EnemyLeftMatch;
        }

        if (this.LocalPlayer.BattlePointsCount > this.OtherPlayer.BattlePointsCount)
        {
            localPlayerWon = true;
            matchResult = MatchResultType.Win;
        }

        if (this.LocalPlayer.BattlePointsCount < this.OtherPlayer.BattlePointsCount)
        {
            matchResult = MatchResultType.Lose;
        }

        Debug.Log("Won? " + localPlayerWon);

        GameManager.Instance.LastMatchResult = new MatchResult()
        {
            PlayerWon = localPlayerWon,
            LocalPlayerBattlePoints = this.LocalPlayer.BattlePointsCount,
            OtherPlayerBattlePoints = this.OtherPlayer.BattlePointsCount,
            Result = matchResult
        };
    }

    /// <summary>
    /// Only honored while the match is Running or in Overtime, so a late notice after the match is
    /// Over does not run EndMatch again.
    /// </summary>
    private void HandleImmediateWinConditionFullfilled()
    {
        if (this.CurrentGameState == GameState.Running || this.CurrentGameState == GameState.Overtime)
        {
            Debug.Log("Match definition says immedaite win condition met! End Game.");
            EndMatch();
        }
    }

    /// <summary>
    /// An overtime win condition ends the match only during Overtime; in the regular phase it is
    /// ignored.
    /// </summary>
    private void HandleOvertimeWinConditionFullfilled()
    {
        if (this.CurrentGameState == GameState.Overtime)
        {
            Debug.Log("Match definition says overtime win condition met! End Game.");
            EndMatch();
        }
    }

    /// <summary>
    /// Overwrites the elapsed time directly, which shifts GameTimeLeft by the same amount.
    /// </summary>
    public void SetGameTime(float newTime)
    {
        this.GameWatch.TimePassedSinceStart = newTime;
    }

    /// <summary>
    /// A time-up during Overtime always ends the match. On the first time-up, the match definition
    /// decides whether to go to overtime: if so, overTime becomes the new GameTime and the
    /// stopwatch restarts with it. The time event is raised before the state changes to Overtime;
    /// otherwise the match ends.
    /// </summary>
    private void HandleGameTimeUp()
    {
        if(this.CurrentGameState == GameState.Overtime)
        {
            EndMatch();
            return;
        }
        bool goToOvertime = this.MatchDefinition.GoToOvertimeConditionFullfilled;
        if (goToOvertime)
        {
            Debug.Log("Going into Overtime: " + this.overTime);
            this.GameTime = this.overTime;
            this.GameWatch.Start(overTime);
            this.OnGameTimeChanged(GameTimeLeft);
            this.CurrentGameState = GameState.Overtime;
            this.OnOvertimeBegan();
        }
        else
        {
            EndMatch();
        }
    }

    /// <summary>
    /// Watchdog on the frame loop. Example with a threshold of 2: if no synced tick arrives for
    /// more than 2 seconds while Running, the state becomes Reconnect with Running saved. The next
    /// synced tick resets the counter and the following Update restores Running. Game time is
    /// frozen meanwhile, because OnSyncedUpdate only advances in Running or Overtime.
    /// </summary>
    public void Update()
    {
        this.TimeSinceLastSync += Time.deltaTime;
        if (this.TimeSinceLastSync > this.ReconnectThreshold)
        {
            if (this.CurrentGameState != GameState.Reconnect)
            {
                if (this.CurrentGameState == GameState.Running
                    || this.CurrentGameState == GameState.Overtime)
                {
                    this.GameStateBeforeReconnect = this.CurrentGameState;
                    this.CurrentGameState = GameState.Reconnect;
                }
            }
        }
        else
        {
            if (this.CurrentGameState == GameState.Reconnect)
            {
                this.CurrentGameState = this.GameStateBeforeReconnect;
            }
        }
    }

    /// <summary>
    /// Example with EnergyGainTime 60: the first remaining-time value below 60, such as 59.9,
    /// grants both players the bonus once. The handler unsubscribes before applying, so later time
    /// changes cannot repeat it. A match shorter than 60 seconds gets the bonus from the initial
    /// time event in StartMatch.
    /// </summary>
    private void CheckAndApplyForAddedEnergy(float newTime)
    {
        if (newTime < this.EnergyGainTime)
        {
            this.OnGameTimeChanged -= CheckAndApplyForAddedEnergy;
            this.Player1.OneMinuteEnergyGenSpeedBoni();
            this.Player2.OneMinuteEnergyGenSpeedBoni();
            this.OnEnergyIncrease();
        }
    }

    /// <summary>
    /// Zeroing the counter here is what keeps Update from entering Reconnect. The tick that starts
    /// the match returns at once, so players and the clock first advance on the following tick.
    /// </summary>
    public override void OnSyncedUpdate()
    {
        this.TimeSinceLastSync = 0;
        if (this.ReadyForMatchStart == true)
        {
            if (this.CurrentGameState == GameState.WaitingForPlayers)
            {
                StartMatch();
                return;
            }
        }

        // Ticking stops when the stopwatch is missing or reports time up, and in every state
        // except Running and Overtime.
        if (GameWatch == null || GameWatch.TimeIsUp || (this.CurrentGameState != GameState.Running && this.CurrentGameState != GameState.Overtime))
        {
            return;
        }

        // Players are updated before the stopwatch advances, so both use the same time during this
        // tick.
        Player1.UpdatePlayer();
        Player2.UpdatePlayer();

        GameWatch.UpdateTime();
        _gameTimeLeft = GameTimeLeft;

        this.OnGameTimeChanged(GameTimeLeft);
        this.OnPlayTimeChanged(GameWatch.TimePassedSinceStart);

    }

    /// <summary>
    /// Only the local slot has a profile here; every other slot gets null.
    /// </summary>
    private ProfileData GetPlayerProfileForSlot(PlayerSlot playerSlot)
    {
        if (playerSlot == GameManager.Instance.PlayerFaction)
        {
            return GlobalAppData.instance.playerProfile;
        }
        return null;
    }

    /// <summary>
    /// Replaces any selection with this single card and reports a count of 1 with that card's cost.
    /// </summary>
    public void SelectCardForLocalPlayer(string cardId)
    {
        this.CardsSelectedByLocalPlayer.Clear();
        this.CardsSelectedByLocalPlayer.Add(cardId);

        var cardJson = GlobalAppData.instance.unitsDictionary[cardId];
        int totalCosts = cardJson.cost;

        this.OnCardsSelectedAmountChanged(this.CardsSelectedByLocalPlayer.Count, totalCosts);
    }

    public void ClearSelectedCardsByLocalPlayer()
    {
        this.CardsSelectedByLocalPlayer.Clear();
        this.OnCardsSelectedAmountChanged(this.CardsSelectedByLocalPlayer.Count, 0);
    }

    /// <summary>
    /// Neutral maps to no player; any other slot's integer value is used directly as the index into
    /// Players.
    /// </summary>
    public Player GetPlayerForSlot(PlayerSlot slot)
    {
        Player player = null;
        if (slot != PlayerSlot.Neutral) {
            player = this.Players[(int)slot];
        }
        return player;
    }

    public void ShowPlayerMessage(PlayerSlot slot, int msgId)
    {
        this.OnPlayerMessage(slot, msgId);
    }

    /// <summary>
    /// Only the first selected card is used. Spells may target anywhere inside the level bounds,
    /// units only inside drop zones open to the local faction. An invalid position returns without
    /// clearing the selection. Otherwise the selection is cleared after the attempt. Example: cost
    /// 3 with energy 2 raises both failure events, while syncing with energy 5 raises only
    /// OnCardsPlayedUnsuccessfull.
    /// </summary>
    private void HandleClicked(TSVector pos)
    {
        if (this.CardsSelectedByLocalPlayer.Count <= 0)
        {
            return;
        }
        var cardJson = GlobalAppData.instance.unitsDictionary[this.CardsSelectedByLocalPlayer[0]];
        Vector3 unityTSPos = pos.ToVector();
        if (cardJson.entityType == "Spell")
        {
            var allowedToDropSpell = this.PosIsAllowedToDropSpell(unityTSPos);
            if (allowedToDropSpell == false)
            {
                return;
            }
        } else {
            var allowedToDrop = this.PosIsAllowedToDropUnit(unityTSPos);
            if (allowedToDrop == false)
            {
                return;
            }
        }

        Player player = GetPlayerForSlot(GameManager.Instance.PlayerFaction);
        // Energy is deducted locally and ghosts are shown right away, while the actual units are
        // spawned later through the input handler's synced path.
        if (player.CurrentEnergyPoints >= cardJson.cost && !this.LocalPlayerInputHandler.IsSyncing)
        {
            int level = this.GetUnitLevelForPlayer(CardsSelectedByLocalPlayer[0]);

            this.LocalPlayerInputHandler.SetupNewUnitForPlayer(this.CardsSelectedByLocalPlayer[0], unityTSPos.ToVector2(), level, null);
            this.CreateGhosts(this.CardsSelectedByLocalPlayer[0], pos.ToVector());
            ShowEnergyCostEffect(pos.ToVector(), player.Slot, cardJson.cost);
            player.AdjustEnergyPoints(-cardJson.cost);
            OnCardsPlayedSuccessfull(CardsSelectedByLocalPlayer, level);
        }
        else
        {
            OnCardsPlayedUnsuccessfull(true);
            if (player.CurrentEnergyPoints < cardJson.cost)
            {
                OnNotEnoughEnegry();
            }
        }
        ClearSelectedCardsByLocalPlayer();
    }

    /// <summary>
    /// Starts at 1; Base units take the arena level and Hero cards take the local player's level.
    /// An entry in the profile's card collection overrides both, so a hero card owned at level 4
    /// yields 4.
    /// </summary>
    private int GetUnitLevelForPlayer(string entityId)
    {
        int returnValue = 1;
        var unitData = GlobalAppData.instance.unitsDictionary[entityId];
        bool isBase = unitData.entityType == "Base";
        bool isHero = unitData.cardType == "Hero";

        if (isBase)
        {
            returnValue = this.SyncedArenaLevel;
        }

        if (isHero)
        {
            returnValue = this.GetPlayerForSlot(GameManager.Instance.PlayerFaction).PlayerLevel;
        }

        if (GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(entityId))
        {
            returnValue = GlobalAppData.instance.playerProfile.cardCollection[entityId].level;
        }

        return returnValue;
    }

    /// <summary>
    /// Tests the 2D projection of the point against the level collider's bounds.
    /// </summary>
    private bool PosIsAllowedToDropSpell(Vector3 pos)
    {
        if (this.TotalLevelDimensions.Collider.bounds.Contains(pos.ToVector2()))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only zones whose allowed list contains the local faction count, and the first one whose
    /// bounds contain the point accepts it. Collider bounds are axis-aligned boxes, so this tests
    /// the box around each zone, not its exact shape.
    /// </summary>
    private bool PosIsAllowedToDropUnit(Vector3 pos)
    {
        var limitedDropZones = Level.Instance.DropZones.FindAll(x => x.PlayersAllowedToDrop.Contains(GameManager.Instance.PlayerFaction));
        foreach (DropZone dropZone in limitedDropZones)
        {
            if (dropZone.Collider.bounds.Contains(pos.ToVector2()))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// If the card never left the deck, the held units are destroyed and the lists cleared, so the
    /// count check below finds nothing and no drop is attempted.
    /// </summary>
    private void HandleStopDragging(Vector3 ignoredMousePos)
    {
        if (!CardDragHandler.Instance.DraggedCardLeftDeck)
        {
            this.HandleUnableToDropDraggedUnits(false); //draggable-card snapped back to hand
            this.ClearHeldEntities();
        }

        if (EntitiesHeldByLocalPlayer.Count > 0)
        {
            this.DropEntitiesHeldByPlayer();
        }
    }

    /// <summary>
    /// Used for base and neutral buildings: the entity takes the rotation of the target transform
    /// and evaluates the position's extra data. The owning player, if any, pays for it, and it is
    /// dropped immediately. Only multiplayer matches assign it a network id here.
    /// </summary>
    public Entity AddEntityForPlayerAtPos(string entityId, PlayerSlot slot, Transform targetTransform, int level, List<StringToStringMapping> additionalData)
    {
        var entity = CreateBasicEntity(entityId, slot, EntityActionState.Idle, targetTransform.position, level);
        entity.transform.rotation = targetTransform.rotation;

        entity.Model.EvaluateAdditionalData(additionalData);

        if (entity != null)
        {
            //neutral buildings have no player
            var player = GetPlayerForSlot(slot);
            if (player != null)
            {
                player.PayForEntity(entity);
            }
            entity.Model.DropEntity();
            if (GameManager.IsMultiplayer)
            {
                entity.AssignID();
            }
        }

        return entity;
    }

    /// <summary>
    /// Entries already destroyed compare equal to null in Unity, so they are logged and skipped.
    /// FireOnRemove runs before the GameObject is destroyed, so removal listeners still see a live
    /// object. The list is emptied at the end.
    /// </summary>
    private void DestroyGhosts()
    {
        foreach (Entity ghostEntity in GhostsForLocalPlayer)
        {
            if (ghostEntity == null)
            {
                Debug.LogError("Level->DestroyGhosts: ghost is already null");
                continue;
            }
            ghostEntity.Model.FireOnRemove();
            Destroy(ghostEntity.gameObject);
        }

        GhostsForLocalPlayer.Clear();
    }

    /// <summary>
    /// Unsubscribes itself, so the preload runs only for the first OnPlayersCreated.
    /// </summary>
    private void PreloadPlayerUnits()
    {
        // create all possible units before the match to prevent fps fluctuation later
        // on slow android devices.
        this.OnPlayersCreated -= PreloadPlayerUnits;
        StartCoroutine(this.Co_PreLoadUnits());
    }

    /// <summary>
    /// Instantiates one inactive copy of each deck card and each hero stage unit, one per frame,
    /// since a coroutine resumes on the next frame after yielding 0. Loading also fills EntityPool,
    /// so later spawns skip Resources.Load.
    /// </summary>
    private IEnumerator Co_PreLoadUnits()
    {
        foreach (var card in PlayerCardsHandler.Instance.PlayerDeck)
        {
            var prefabGO = GetEntityPrefab(card);
            var instantiatedObject = InstantiateLocalObjectAtPos(prefabGO, new Vector3(-1000, 0f, 0f));
            instantiatedObject.SetActive(false);
            yield return 0;
        }
        foreach (var heroUnitId in LocalPlayer.HeroMechanic.HeroUnitIdsPerStage)
        {
            var prefabGO = GetEntityPrefab(heroUnitId);
            var instantiatedObject = InstantiateLocalObjectAtPos(prefabGO, new Vector3(-1000, 0f, 0f));
            instantiatedObject.SetActive(false);
            yield return 0;
        }
        yield return 0;
    }

    /// <summary>
    /// Creates one level-1 ghost per unit of the card at its formation offset. It is created
    /// HeldByPlayer so it stays out of EntitiesInPlay, then set Idle. Its network view is removed
    /// and its collider is disabled, so it stays purely local and does not collide.
    /// </summary>
    private void CreateGhosts(string entityId, Vector2 pos)
    {
        int unitAmount = GetUnitAmountForEntityId(entityId);
        PlayerSlot localSlot = GameManager.Instance.PlayerFaction;

        for (var i = 0; i < unitAmount; i++)
        {
            SpawnFormations formationForCount = SpawnFormationsLevelDefinition.GetFormationsForUnitCount(unitAmount);
            Vector2 relativeFormationPosition = formationForCount.Positions[i];

            Entity spawnedEntity = CreateBasicEntity(entityId, localSlot, EntityActionState.HeldByPlayer, (Vector3)(pos + relativeFormationPosition), 1, true);
            if (spawnedEntity != null)
            {
                spawnedEntity.gameObject.layer = LayerMask.NameToLayer("HeldEntity");
                spawnedEntity.Model.CurrentActionState = EntityActionState.Idle;
                Destroy(spawnedEntity.photonView);

                var collider = spawnedEntity.GetComponent<Collider2D>();
                if (collider != null)
                {
                    collider.enabled = false;
                }

                GhostsForLocalPlayer.Add(spawnedEntity);
            }
        }
    }

    /// <summary>
    /// Synced spawn for a played card. In tournament matches, units with a nonzero cost get the
    /// tournament level for their rarity. Each of the card's count units gets a network id, is
    /// dropped, and raises OnEntityCreated with the master entity found by network id, or null for
    /// -1. It returns the last unit created.
    /// </summary>
    public Entity AddEntitiesForPlayerAtPos(string entityId, PlayerSlot slot, Vector3 pos, int unitLevel, bool hasGhost = true, int minionMasterId = -1)
    {
        Entity entity = null;

        var unitData = GlobalAppData.instance.unitsDictionary[entityId];
        int unitAmount = unitData.count;
        int entityLevel = unitLevel;

        if (this.UseTournamentSettings)
        {
            bool isNotStructure = (unitData.cost != 0);
            if (isNotStructure)
            {
                entityLevel = this.TournamentUnitLevelsPerRarity[unitData.rarity];
            }
        }

        var player = GetPlayerForSlot(slot);

        int cpForMultipleEntities = 0;
        for (var i = 0; i < unitAmount; i++)
        {
            SpawnFormations formationForCount = SpawnFormationsLevelDefinition.GetFormationsForUnitCount(unitAmount);
            Vector2 relativeFormationPosition = formationForCount.Positions[i];

            entity = CreateBasicEntity(entityId, slot, EntityActionState.Idle, pos + relativeFormationPosition.ToVector3(), entityLevel);
            if (entity != null)
            {
                entity.AssignID();
                entity.Model.DropEntity();

                // Holds the cost of one unit config, so the single-player AI for Player2 pays one
                // card's cost, not one per unit: count 3 with cost 4 deducts 4.
                cpForMultipleEntities = entity.Model.EntityConfig.CPCost;
            }

            Entity masterEntity = this.GetEntityWithPhotonId(minionMasterId);
            this.OnEntityCreated(entity, masterEntity);
        }

        if (GameManager.IsSinglePlayer && player.Slot == PlayerSlot.Player2)
        {
            player.AdjustEnergyPoints(-cpForMultipleEntities);
        }
        if (hasGhost)
        {
            DestroyGhosts();
        }
        this.OnSyncedPlayerUsedCard(slot, entityId, entityLevel);
        return entity;
    }

    /// <summary>
    /// Drag start. Units are spawned at level 1 around the mouse world position using the card's
    /// formation, and the card's cost is added to the running hand total. Multiplayer copies lose
    /// their network view, so they stay local. Colliders stay enabled with rotation frozen.
    /// </summary>
    public void AddEntityForPlayerInHand(string entityId, PlayerSlot slot)
    {
        this.CardsDraggedByLocalPlayer.Add(entityId);

        int entityLevel = 1;
        EntityConfig entityConfig = GetEntityConfigForId(entityId, entityLevel);

        int unitCount = entityConfig.Count;
        this.TotalCostsForCardsInHand += entityConfig.CPCost;

        float dropHandleWidth = 1f;
        float dropHandleHeight = 1f;

        Entity referenceEntity = null;
        float averagePosX = 0;

        for (var i = 0; i < unitCount; i++)
        {
            SpawnFormations formationForCount = SpawnFormationsLevelDefinition.GetFormationsForUnitCount(unitCount);
            Vector2 relativeFormationPosition = formationForCount.Positions[i];
            Vector2 absoluteMousePosition = InputHandler.Instance.GetMouseWorldPos().ToVector2();

            Entity spawnedEntity = CreateBasicEntity(entityId, slot, EntityActionState.HeldByPlayer, absoluteMousePosition + relativeFormationPosition, entityLevel, true);
            if (spawnedEntity != null)
            {
                if (i == 0)
                {
                    referenceEntity = spawnedEntity;
                }

                if (GameManager.IsMultiplayer)
                {
                    if (spawnedEntity.GetComponent<PhotonView>() != null)
                    {
                        Destroy(spawnedEntity.GetComponent<PhotonView>());
                    }
                }

                spawnedEntity.View.SetFormationPos(relativeFormationPosition);
                EntitiesHeldByLocalPlayer.Add(spawnedEntity);
                this.OnEntitiesInHandAmountChanged(EntitiesHeldByLocalPlayer.Count, this.TotalCostsForCardsInHand);
                spawnedEntity.Model.CanBeDropped = true;
                spawnedEntity.gameObject.layer = LayerMask.NameToLayer("HeldEntity");

                var collider = spawnedEntity.GetComponent<Collider2D>();
                if (collider != null)
                {
                    collider.enabled = true;
                    var rb = collider.GetComponent<Rigidbody2D>();
                    rb.constraints = RigidbodyConstraints2D.FreezeRotation;
                    dropHandleWidth = collider.bounds.size.x;
                    dropHandleHeight = collider.bounds.size.y;
                }

                averagePosX += spawnedEntity.transform.position.x;
            }
        }

        // Puts the unit info element at the group's average x. For units at x 1, 2 and 3 with the
        // reference at 1, the offset is (1, 0).
        averagePosX /= unitCount;
        Vector2 localPosition = new Vector2(averagePosX - referenceEntity.transform.position.x, 0f);
        IngameUI.Instance.CreateUnitInfoUIElement(referenceEntity, localPosition);

        // The handle size comes from the last unit's collider and is doubled for groups, so 0.5 by
        // 0.5 with three units becomes 1 by 1.
        if (unitCount > 1)
        {
            dropHandleWidth *= 2;
            dropHandleHeight *= 2;
        }

        InputHandler.Instance.SetupDropHandle(dropHandleWidth, dropHandleHeight, entityConfig.UnitType);
    }

    private int GetUnitAmountForEntityId(string entityId)
    {
        var entityPrefab = GetEntityConfigForId(entityId, 1);
        return entityPrefab.Count;
    }

    /// <summary>
    /// Spawns at the world origin.
    /// </summary>
    private Entity CreateBasicEntity(string entityId, PlayerSlot slot, EntityActionState startingState, int level)
    {
        return CreateBasicEntity(entityId, slot, startingState, Vector3.zero, level);
    }

    /// <summary>
    /// The prefab comes from the data's prefabId through the pool, is instantiated with identity
    /// rotation, and is then configured by SetupEntity. Callers set any other rotation afterwards.
    /// </summary>
    private Entity CreateBasicEntity(string entityId, PlayerSlot slot, EntityActionState startingState, Vector3 spawnPos, int level, bool isGhost = false)
    {
        var data = GlobalAppData.instance.unitsDictionary[entityId];
        GameObject entityPrefab = GetEntityPrefab(data.prefabId);
        if (entityPrefab == null)
        {
            throw new System.Exception("Cannot create entity: Pooled prefab could not be found for id: " + entityId);
        }
        string prefabName = entityPrefab.name;

        GameObject newGO = InstantiateLocalObjectAtPos(entityPrefab, spawnPos);
        
        if(newGO)
        {
            return SetupEntity(newGO, entityId, prefabName, slot, startingState, level, isGhost);
        }
        return null;
    }

    private GameObject InstantiateLocalObjectAtPos(GameObject prefab, Vector3 spawnPos)
    {
        return Instantiate(prefab, spawnPos, Quaternion.identity);
    }

    /// <summary>
    /// The model is set up before the controller and view initialize, so both start against a
    /// configured model. The owning player tracks the entity even while it is held, but only
    /// non-held entities join EntitiesInPlay.
    /// </summary>
    public Entity SetupEntity(GameObject newGO, string entityId, string prefabName, PlayerSlot slot, EntityActionState startingState, int level, bool isGhost)
    {
        Entity entity = newGO.GetComponent<Entity>();
        EntityModel model = entity.Model;

        //Setting Model
        entity.EntityId = entityId;
        SetupModel(model, entityId, prefabName, slot, startingState, level, isGhost);

        //Setting CONTROLLER
        EntityController controller = entity.Controller;
        controller.Initialize();

        //Setting View
        EntityView view = entity.View;
        view.Initialize();

        Player matchPlayer = GetPlayerForSlot(slot);
        if (matchPlayer != null)
        {
            matchPlayer.AddEntity(entity);
        }

        if (entity.Model.CurrentActionState != EntityActionState.HeldByPlayer)
        {
            AddEntityToList(entity);
        }

        return entity;
    }

    /// <summary>
    /// Player-owned units target the waypoint closest to the opposing side's base building with a
    /// fixed entity id: 1 minus the slot value picks the other config, so slot value 0 reads config
    /// 1. Neutral entities get no target.
    /// </summary>
    private void SetupModel(EntityModel model, string id, string prefabName, PlayerSlot slot, EntityActionState startingState, int level, bool isGhost)
    {
        EntityConfig config = GetEntityConfigForId(id, level);

        model.CurrentActionState = startingState;

        GameObject target = null;
        if (slot != PlayerSlot.Neutral)
        {
            int targetIndex = 1 - (int)slot;
            var baseBuildingID = this.PlayerConfigs[targetIndex].BaseBuildingPositions
                .Find(x => x.EntityId == "ud_0_01");
            Waypoint wayPoint = WaypointHandler.Instance.FindClosestWaypoint(baseBuildingID.Location.position);
            target = wayPoint.gameObject;
        }

        model.Setup(config, target);
        model.PlayerSlotBelongingTo = slot;
        model.IsGhost = isGhost;
    }

    /// <summary>
    /// Listens to both removal events, so whichever fires first unregisters the entity.
    /// </summary>
    public void AddEntityToList(Entity entity)
    {
        EntitiesInPlay.Add(entity);
        entity.Model.OnRemove += HandleEntityRemoved;
        entity.Model.OnInstantDestroy += this.HandleEntityRemoved;
    }

    /// <summary>
    /// Both handlers are detached, so when the second removal event fires it no longer reaches this
    /// class.
    /// </summary>
    public void RemoveEntityFromList(Entity entity)
    {
        EntitiesInPlay.Remove(entity);
        entity.Model.OnRemove -= HandleEntityRemoved;
        entity.Model.OnInstantDestroy -= this.HandleEntityRemoved;
    }

    private void HandleEntityRemoved(Entity entity)
    {
        RemoveEntityFromList(entity);
    }

    /// <summary>
    /// Needs at least one held entity. When energy covers the hand total and no sync is pending,
    /// the drop succeeds only if every held unit can be dropped. Then each unit becomes Idle and a
    /// ghost, and the input handler gets the formation centre, the reference position minus its
    /// formation offset. Only the reference unit's cost is charged. A refused drop charges 0, shows
    /// no cost effect and destroys the units. Without enough energy, a pending sync or a gap above
    /// the tolerance aborts; a smaller gap waits.
    /// </summary>
    public void DropEntitiesHeldByPlayer()
    {
        var localPlayer = GetPlayerForSlot(GameManager.Instance.PlayerFaction);
        if (localPlayer.CurrentEnergyPoints >= this.TotalCostsForCardsInHand && !this.LocalPlayerInputHandler.IsSyncing)
        {
            int totalCosts = 0;
            bool allowedToDrop = true;
            foreach (Entity entity in EntitiesHeldByLocalPlayer)
            {
                if (!entity.Model.CanBeDropped)
                {
                    allowedToDrop = false;
                }
            }

            int unitLevel = this.GetUnitLevelForPlayer(EntitiesHeldByLocalPlayer[0].EntityId);
            if (allowedToDrop)
            {
                foreach (Entity entity in EntitiesHeldByLocalPlayer)
                {
                    entity.Model.CurrentActionState = EntityActionState.Idle;
                    GhostsForLocalPlayer.Add(entity);
                    OnUnitDroppedSuccessful();
                }
                Entity referenceEntity = EntitiesHeldByLocalPlayer[0];
                Vector3 addedPos = referenceEntity.transform.position;

                Vector2 middlePosInDraggedEntityList = addedPos.ToVector2() - referenceEntity.View.FormationPos;
                LocalPlayerInputHandler.SetupNewUnitForPlayer(referenceEntity.Model.EntityConfig.UniqueID, middlePosInDraggedEntityList, unitLevel, null);
                totalCosts = referenceEntity.Model.EntityConfig.CPCost;
            }

            localPlayer.AdjustEnergyPoints(-totalCosts);
            ShowEnergyCostEffect(EntitiesHeldByLocalPlayer[0].transform.position, this.LocalPlayer.Slot, totalCosts);
            if (allowedToDrop)
            {
                OnCardsPlayedSuccessfull(this.CardsDraggedByLocalPlayer, unitLevel);
            }
            else
            {
                this.HandleUnableToDropDraggedUnits(false);
            }
            this.ClearHeldEntities();
        }
        else
        {
            if (LocalPlayerInputHandler.IsSyncing)
            {
                HandleUnableToDropDraggedUnits(false);
                this.ClearHeldEntities();
            }
            else if(localPlayer.CurrentEnergyPoints + WAIT_FOR_ENERGY_RANGE < this.TotalCostsForCardsInHand)
            {
                this.HandleUnableToDropDraggedUnits(true);
                this.OnNotEnoughEnegry();
                this.ClearHeldEntities();
            }
            else
            {
                StartCoroutine(this.Co_WaitForEnoughEnergyAndDropUnits());
            }
        }
    }

    /// <summary>
    /// Polls once per frame until energy reaches the hand total, then runs the whole drop again,
    /// which rechecks syncing and whether the units can be dropped.
    /// </summary>
    private IEnumerator Co_WaitForEnoughEnergyAndDropUnits()
    {
        while(this.LocalPlayer.CurrentEnergyPoints < this.TotalCostsForCardsInHand)
        {
            yield return 0;
        }
        this.DropEntitiesHeldByPlayer();
    }

    /// <summary>
    /// Building, Ground and Air units go to the layer named after their unit type; any other type
    /// goes to Default.
    /// </summary>
    private static void SetEntityToOriginalLayer(Entity entityHeldByPlayer)
    {
        var layerName = "Default";
        switch (entityHeldByPlayer.Model.EntityConfig.UnitType)
        {
            case UnitType.Building:
            case UnitType.Ground:
            case UnitType.Air:
                layerName = entityHeldByPlayer.Model.EntityConfig.UnitType.ToString();
                break;
            default:
                layerName = "Default";
                break;

        }
        entityHeldByPlayer.gameObject.layer = LayerMask.NameToLayer(layerName);
    }

    /// <summary>
    /// Only references are cleared: after a successful drop the units live on as ghosts, and after
    /// a failure they have already been destroyed. Listeners get zero counts and zero cost.
    /// </summary>
    private void ClearHeldEntities()
    {
        this.EntitiesHeldByLocalPlayer.Clear();
        this.CardsDraggedByLocalPlayer.Clear();
        this.OnEntitiesInHandAmountChanged(0, 0);
        this.TotalCostsForCardsInHand = 0;
    }

    /// <summary>
    /// Destroys each held unit through its model, then raises the drop-failed and card-failed
    /// events, passing on whether lack of energy caused it.
    /// </summary>
    private void HandleUnableToDropDraggedUnits(bool notEnoughEnergy)
    {
        foreach (Entity entity in EntitiesHeldByLocalPlayer)
        {
            entity.Model.Destroy();
        }

        OnUnitDroppedFailed();
        OnCardsPlayedUnsuccessfull(notEnoughEnergy);
    }

    /// <summary>
    /// A config is looked up only once global data is Ready. A missing config or unready data falls
    /// through to GetDummyConfigForId, which throws, so unknown ids end in an exception.
    /// </summary>
    public EntityConfig GetEntityConfigForId(string id, int level)
    {
        if (GlobalAppData.instance != null && GlobalAppData.instance.status == GlobalAppData.DataStatus.Ready)
        {
            var config = EntityConfig.GetConfigForUnitId(id, level);
            if (config != null)
            {
                return config;
            }

            Debug.Log("Level: couldn't find cardInstance for: " + id + ". Using dummy data instead.");
        }
        return GetDummyConfigForId(id);
    }

    private EntityConfig GetDummyConfigForId(string id)
    {
        throw new System.Exception("Level: Getting dummy config is no longer supported.");
    }

    /// <summary>
    /// Loads lazily from the Units resource folder and caches the result, so each prefab id hits
    /// Resources once. An id with no prefab throws instead of caching null.
    /// </summary>
    public GameObject GetEntityPrefab(string prefabId)
    {
        if (!EntityPool.ContainsKey(prefabId))
        {
            GameObject go = Resources.Load("Units/" + prefabId) as GameObject;
            if (go == null)
            {
                throw new System.Exception("Level: couldn't load prefab for prefab-id: " + prefabId);
            }
            EntityPool.Add(prefabId, go);
        }

        return EntityPool[prefabId];
    }

    /// <summary>
    /// Tournament matches ignore the passed level. Dictionary.Add throws for a slot that already
    /// has a level, so each slot can be set only once per match.
    /// </summary>
    public void SetPlayerLevel(PlayerSlot playerFaction, int level)
    {
        if (this.UseTournamentSettings)
        {
            this.SyncedPlayerLevels.Add(playerFaction, this.TournamentPlayerLevel);
        }
        else
        {
            this.SyncedPlayerLevels.Add(playerFaction, level);    
        }
    }

    /// <summary>
    /// Each slot can be set only once, because Dictionary.Add throws for an existing key.
    /// </summary>
    public void SetPlayerHeroId(PlayerSlot playerFaction, string heroId)
    {
        this.SyncedPlayerHeroIds.Add(playerFaction, heroId);
    }

    /// <summary>
    /// The value is read when buildings are spawned in HandleAllPlayersJoined, so it must be set
    /// before then to affect them.
    /// </summary>
    public void SetSyncedArenaLevel(int level)
    {
        if (this.UseTournamentSettings)
        {
            this.SyncedArenaLevel = this.TournamentArenaLevel;
        }
        else
        {
            this.SyncedArenaLevel = level;    
        }
    }

    /// <summary>
    /// Zero or negative costs show nothing; a cost of 3 is shown as -3.
    /// </summary>
    public static void ShowEnergyCostEffect(Vector2 pos, PlayerSlot slot, int cost)
    {
        if (cost > 0)
        {
            ShowEnergyEffect(pos, slot, -cost);
        }
    }

    public static void ShowEnergyEffect(Vector2 pos, PlayerSlot slot, int value)
    {
        IngameUI.Instance.CreateEnergyElement(pos, slot, value);
    }

    /// <summary>
    /// -1 stands for no entity and returns null at once. Otherwise this is a linear search of
    /// EntitiesInPlay by network view id, logging any destroyed entries it meets, and it returns
    /// null when nothing matches.
    /// </summary>
    public Entity GetEntityWithPhotonId(int id)
    {
        if (id == -1)
        {
            return null;
        }

        foreach(Entity e in Level.Instance.EntitiesInPlay)
        {
            if (e == null)
            { Debug.LogError("Level: Removed entity still in EntitiesInPlay List!"); }
            if (e.photonView.viewID == id)
            {
                return e;
            }
        }

        return null;
    }

    /// <summary>
    /// C# events can only be raised inside the declaring class, so other code raises OnShieldPlayed
    /// through this method.
    /// </summary>
    public void FireOnShieldPlayed()
    {
        this.OnShieldPlayed();
    }
}
