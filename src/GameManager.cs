/*
 * Coordinates the match lifecycle on top of Photon: it picks a match config for arena, challenge,
 * friendly-battle, mission or NPC play, then loads the loading scene and the match scene. It also
 * tracks Photon connection status and counts players who have loaded the level through an RPC.
 * After a match, it posts results to the backend and resets its state. Most flows set
 * CurrentMatchConfig first and then read it during loading and result posting. AfterMatchCleanup
 * clears it again, and StartCampaignMission depends on that reset. Much of this state lives in the
 * singleton Instance and the static IsSinglePlayer flag, which other code reads directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zaltavik;
using UnityEngine.SceneManagement;
using System.Linq;
using Warzone;
using Warzone.Helper;
using ExitGames.Client.Photon;
using DanielLochner.Assets.SimpleScrollSnap;

public delegate void EventListMatchReward();

/// <summary>
/// Handle the match state Divide Gameplay and Others logic
/// </summary>
public class GameManager : Photon.PunBehaviour
{
	/// <summary>
	/// Set by the first instance to wake and cleared only by that same instance on destroy; a later
	/// duplicate never replaces it.
	/// </summary>
	public static GameManager Instance {get; private set;}

	public static readonly string c_sceneMainMenu = "IntroScene";
	public static readonly string c_sceneGamePlay = "OneVsOneMatch";
	public static readonly string c_sceneLoading = "LoadToMatchScene";
	public static readonly string c_campaign = "MissionMapScene";
	public static readonly string c_tutorialMenu = "TutorialScene";
	public static readonly string c_ReturnFromMatch = "ReturnFromMatch";

	/// <summary>
	/// Each event starts with an empty handler, so it can be invoked without a null check even when
	/// nothing has subscribed.
	/// </summary>
	public event System.Action<int> OnPlayerInMatchCountChanged = (int newPlayerCount) => {};
	public event System.Action<int> OnPlayerConnected = (int newPlayerCount) => {};
	public event System.Action<string> OnPlayerLoadedScene = (string sceneName) => { };
	public event System.Action OnPhotonLobbyJoined = () => {};
	public event System.Action<bool> OnMultiplayerMatchAvailableStatusChanged = (bool newStatus) => { };
	public event System.Action<PhotonConnectionStatus> OnPhotonConnectStatusChanged = (PhotonConnectionStatus newStatus) => { };
	public event System.Action OnMatchSceneLoaded = () => { };
	public event System.Action OnMenuLoaded = () => { };
	public event System.Action<string> OnTutorialMatchStarts = (string matchId) => {};
	public event System.Action<string, bool> OnTutorialMatchEnds = (string matchId, bool result) => {};
	public event System.Action<FriendlyBattleConfig> OnFriendlyBattleConfigChanged = (FriendlyBattleConfig config) => { };
	public event System.Action<int> OnPlayerTrophiesAdjusted = (int earnedTrophies) => {};

	public float MPAvailableStatusCheckRate = 10;

	public PlayerSlot PlayerFaction { get; set; }

	public int MaxPlayerPerRoom = 2;
	/// <summary>
	/// Counts everyone in the current Photon room, the local player included.
	/// </summary>
	public int PlayerCount
	{
		get
		{
			return PhotonNetwork.playerList.Length;
		}
	}

	/// <summary>
	/// Static, so the mode survives scene loads and is shared by every reader; each match-start
	/// path and OnCreatedRoom overwrite it.
	/// </summary>
	public static bool IsSinglePlayer = true;

	public static bool IsMultiplayer
	{
		get
		{
			return !IsSinglePlayer;
		}
	}

	public bool MatchWithNPCFallback = true;
	public NPCDefinition MatchedNPC { get; private set; }

	public bool Restart = false;
	
	public MatchConfig CurrentMatchConfig;
	public MatchResult LastMatchResult;
	public int PlayerInMatchCount;

	public FriendlyBattleConfig CurrentFriendlyBattleConfig;

	/// <summary>
	/// GameMode.Random and any mode not listed get the error text, not an arena name.
	/// </summary>
	public string ArenaName
	{
		get
		{
			switch (CurrentMatchConfig.GameMode)
			{
				case GameMode.Siege:
					return "Siege";
				case GameMode.Domination:
					return "Domination";
				case GameMode.Conquest:
					return "Conquest";
				case GameMode.Random:
				default:
					return "Error: Unhandled Arena-Name";
			}
		}
	}

	public string LocalPlayerUserName;
	public bool InMatch = false; //set to true after matchmaking is done
	public MatchmakingType MatchmakingType = MatchmakingType.ByTrophyRanking;
	public PhotonConnectionStatus PhotonConnectStatus = PhotonConnectionStatus.Disconnected; //Hanlde Disconnect on Photon Server

	/// <summary>
	/// True only when the profile's mission stats exist and contain the tutorial-complete mission
	/// id; null stats give false.
	/// </summary>
	public static bool DEBUG_TutorialFinished
	{
		get
		{
			string tutorial = GlobalAppData.instance.globalVariableDictionary.TutorialCompleteMission();
			return GlobalAppData.instance.playerProfile.campaignMissionStats != null && GlobalAppData.instance.playerProfile.campaignMissionStats.ContainsKey(tutorial);
		}
	}

	/// <summary>
	/// Keeps the existing singleton if one is already set.
	/// </summary>
	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}

	// Use this for initialization
	void Start () 
	{
		//Register Events
		NetLauncher.Instance.OnPhotonConnectFailed += HandleConnectionFailed;
		// Connection status is driven only by these three handlers, which update
		// PhotonConnectStatus and then notify listeners.
		NetLauncher.Instance.OnPhotonConnectedToMaster += HandleConnectedToMaster;
		NetLauncher.Instance.OnPhotonDisconnected += HandleDisconnectedFromPhoton;

		OnTutorialMatchStarts += AlmeliaDDNAManager.OnTutorialMatchStarted;
		OnTutorialMatchEnds += AlmeliaDDNAManager.OnTutorialMatchEnded;
	}
	private void OnDestroy()
	{
		OnTutorialMatchStarts -= AlmeliaDDNAManager.OnTutorialMatchStarted;
		OnTutorialMatchEnds -= AlmeliaDDNAManager.OnTutorialMatchEnded;

		// The check stops a destroyed duplicate from clearing the live singleton.
		if (Instance == this)
		{
			Instance = null;
		}
		StopCheckingForMPMatchAvailable();
	}
	
	#region Photon Region

	private void HandleDisconnectedFromPhoton()
	{
		// A failure already recorded is kept, so a disconnect that follows a failed connect still
		// reports ConnectionFailed.
		if(PhotonConnectStatus != PhotonConnectionStatus.ConnectionFailed)
		{
			PhotonConnectStatus = PhotonConnectionStatus.Disconnected;
		}
		
		OnPhotonConnectStatusChanged(PhotonConnectStatus);
	}

	private void HandleConnectedToMaster()
	{
		PhotonConnectStatus = PhotonConnectionStatus.Connected;
		OnPhotonConnectStatusChanged(PhotonConnectStatus);
	}

	private void HandleConnectionFailed()
	{
		PhotonConnectStatus = PhotonConnectionStatus.ConnectionFailed;
		OnPhotonConnectStatusChanged(PhotonConnectStatus);
	}
	
	#endregion
	
	/// <summary>
	/// Loops forever: every 30 seconds it posts a heartbeat when the app data and backend manager
	/// both exist; otherwise it just waits for the next round.
	/// </summary>
	IEnumerator RunHeartbeat()
	{
		while(true)
		{
			if (GlobalAppData.instance != null)
			{
				var sendHeatBeatObj = GlobalAppData.instance.GetBackendManager();

				// If the heartbeat object exists, send heartbeat request.
				if (sendHeatBeatObj != null)
					sendHeatBeatObj.PostHeartbeat(()=>{
						LogUtil.Info("[SSLog] Sent a heartbeat");
					});
			}

			// Regardless of the sending heartbeat happens or not, wait for a while.
			// Since it is a coroutine that runs infinitely, wait 30s for every iteration.
			yield return new WaitForSeconds(30);
		}
	}

	/// <summary>
	/// To Handle Scene Change State
	/// </summary>
	public void HandleMatchSceneLoaded()
	{
		OnMatchSceneLoaded ();
		InMatch = true;
	}

	public void HandleMatchSceneUnloaded()
	{
		InMatch = false;
	}

	public void StartCheckingForMPMatchAvailable()
	{
		// The enumerator is kept in a field so StopCheckingForMPMatchAvailable can stop this exact
		// loop.
		mpStatusCoroutine = Co_CheckMPMatchAvailableStatus(MPAvailableStatusCheckRate);
		this.StartCoroutine(mpStatusCoroutine);
	}

	public void StopCheckingForMPMatchAvailable()
	{
		if (mpStatusCoroutine != null)
		{
			this.StopCoroutine(mpStatusCoroutine);
		}
	}
	
	IEnumerator mpStatusCoroutine = null;
	/// <summary>
	/// Polls the backend every checkTime seconds (10 by default) and raises
	/// OnMultiplayerMatchAvailableStatusChanged with each answer.
	/// </summary>
	IEnumerator Co_CheckMPMatchAvailableStatus(float checkTime)
	{
		while(true)
		{
			BackendManager server = GlobalAppData.instance.GetBackendManager();

			if(server != null)
			{
				server.GetMPStatus((result) =>
				{
					// Unity's overloaded equality makes a destroyed component compare equal to
					// null, so an answer that arrives after destruction is dropped.
					if (null == this)
					{
						return;
					}
					else
					{
						OnMultiplayerMatchAvailableStatusChanged(result);
					}
				});
			}

			yield return new WaitForSeconds(checkTime);
		}
	}

	#region Friendly Battle

	// Match with NPC functionality
	public void StartFriendlyBattle(string battleId, GameMode mode, bool isHost)
	{
		// Must run first: it replaces CurrentMatchConfig, and the flag below is set on that new
		// config.
		SetupMatchForFriendlyBattle(battleId, mode, isHost);
		CurrentMatchConfig.UseTournamentSettings = true; //no trophy reward for friendly battle

		IsSinglePlayer = false;
		Debug.Log("GameManager: Starting friendly battle.");

	    MatchmakingType = MatchmakingType.MatchWithFriend;

        StartMultiplayerGame();
	}

	#endregion Friendly Battle

	#region  Challenge
	public void StartChallenge(ChallengeEventData eventData, int win, int loss)
	{
		// The modes come in one string split on ':', so "Siege:Domination" becomes Siege and
		// Domination, each parsed into a GameMode.
		List<string> gameModeStrings = DeserializationHelper.DeserializeElementList(eventData.gameModes, ':');
		var gameModes = new List<GameMode>();
		foreach (string modeString in gameModeStrings)
		{
			GameMode mode = EnumHelper.ParseValue <GameMode>(modeString);
			gameModes.Add(mode);
		}

		// load the config using game configurations
		MatchConfig config = MatchConfig.GetMatchConfig(gameModes, eventData, MatchType.Challenge);

		CurrentMatchConfig = config;

		CurrentMatchConfig.UseTournamentSettings = true; //no trophy reward for challenge

        MatchmakingType = MatchmakingType.MatchForChallenge;

		IsSinglePlayer = false;
		
		Debug.Log("GameManager: Starting multiplayer game.");
		// The loading scene is added before the Photon match starts, so it can cover matchmaking.
		GoToLoadMatchScene();
        StartMultiplayerGame();
	}
	#endregion Challenge

	#region Multiplayer
	public void StartMultiplayerMatch()
	{
		SetupMatchForArena ();

		IsSinglePlayer = false;

		Debug.Log("GameManager: Starting multiplayer game.");
		GoToLoadMatchScene();

		//Check if player played 3 matches already prior to the current one, no need to wait when played more than 3 matches.
		var matchPlayedNum = PlayerDataCollectorHandler.Instance.GetValueForEntry<int>("numMultiplayerMatchesPlayed");

		if (matchPlayedNum >= 4) {
			StartMultiplayerGame ();
		}
	}

	/// <summary>
	/// NPC Matching
	/// </summary>
	public void MatchWithNPC()
	{
		// Disconnects from Photon before asking the backend for an NPC, because the match then
		// runs as single player.
		LeaveRoom();
		var server = GlobalAppData.instance.GetBackendManager();
		
		Debug.Log("Matching with NPC");

		server.FindNPCToPlayAgainst(CurrentMatchConfig.IsChallengeMatch, (npcId, npcTrophies, npcPlayed) =>
		{
			// Set before the config changes, because PostMatchResult later reads MatchedNPC.NPCId
			// for MultiplayerVsNPC matches.
			MatchedNPC = new NPCDefinition { NPCId = npcId, Trophies = npcTrophies, Played = npcPlayed };

			IsSinglePlayer = true;
			// A challenge keeps MatchType.Challenge so its result still goes down the challenge
			// path; any other match becomes MultiplayerVsNPC.
			if(CurrentMatchConfig.MatchType != MatchType.Challenge)
			{
				CurrentMatchConfig.MatchType = MatchType.MultiplayerVsNPC;
			}

			GlobalAppData.instance.SetAppReturnFromPauseAction(() =>
			{
				Level.Instance.Player1.DestroyBase();
			}, 10f);

			LoadArenaSP();
		});
	}

	#endregion Multiplayer

	#region SinglePlayer

	public void StartCampaignMission(string missionId)
	{
		// A config that is still set means a match is already set up and AfterMatchCleanup has not
		// run, so a second start is ignored.
		if (CurrentMatchConfig != null)
		{
			return;
		}

		SetupMatchForMission(missionId);
		StartSinglePlayerGame(3, true);
	}

	public void StartSinglePlayerGame(float waitTimeBeforeGoToMatch, bool showLoadingScreen)
	{
		IsSinglePlayer = true;
		if(showLoadingScreen)
		{
			GoToLoadMatchScene();
		}
		// Invoke finds the method by its name, so renaming LoadArenaSP silently breaks this
		// delayed load.
		Invoke("LoadArenaSP", waitTimeBeforeGoToMatch);

		Debug.Log("Starting singleplayer game.");
	}
	#endregion Campaign

	#region Common Functionality
	///To start a MP game , called by Master Client
	private static void StartMultiplayerGame()
	{
		NetLauncher.Instance.StartPhotonMatch();
		Debug.Log("Starting multiplayer game.");
	}
	#endregion Common

	#region Match Setup
	private void SetupMatchForArena()
	{
		// The arena level chosen here selects the match config; matchmaking goes back to trophy
		// ranking.
		int match_level = GlobalAppData.instance.getArenaLevel ();

		MatchmakingType = MatchmakingType.ByTrophyRanking;
		CurrentMatchConfig = MatchConfig.GetMatchConfig(match_level,  MatchType.MultiPlayer);
	}

	private void SetupMatchForMission(string missionId)
	{
		List<string> allTutorialMissions = GlobalAppData.instance.globalVariableDictionary.TutorialMissionIds();
		// Tutorial missions take their config from the player's tutorial-map test group and are
		// marked MultiPlayer; every other mission uses a SinglePlayer config.
		if (allTutorialMissions.Contains(missionId))
		{
			ABTestManager.TestGroup tutorialTestGroup = ABTestManager.GetTestGroup(ABTestManager.TestType.TutorialMap);
			CurrentMatchConfig = MatchConfig.GetMatchConfigForTestGroup(missionId, tutorialTestGroup, MatchType.MultiPlayer);
		}
		else
		{
			CurrentMatchConfig = MatchConfig.GetMatchConfig(missionId, MatchType.SinglePlayer);
		}
	}

	private void SetupMatchForFriendlyBattle(string battleId, GameMode mode, bool isHost)
	{
		// Throws for GameMode.Random, so no friendly battle config or event is produced for that
		// mode; Siege, for example, gives the scene name "OneVsOneSiege2lanes".
		string match_level = GetSceneNameForGameMode(mode);
		CurrentFriendlyBattleConfig = new FriendlyBattleConfig
		{
			RoomId = battleId,
			IsHost = isHost,
			GameMode = mode
		};
		// Listeners get the new config before CurrentMatchConfig is replaced.
		OnFriendlyBattleConfigChanged(CurrentFriendlyBattleConfig);
		CurrentMatchConfig = MatchConfig.GetMatchConfig(match_level, mode, MatchType.MultiPlayer);
	}

	public void AfterMatchCleanup()
	{
		if (CurrentFriendlyBattleConfig != null)
		{
			// Only the host of a battle that was not cancelled reports the result to the backend,
			// and both callbacks ignore the outcome.
			if (CurrentFriendlyBattleConfig.IsHost && !CurrentFriendlyBattleConfig.Cancelled)
			{
				BackendManager.Instance.ClanSendFriendlyBattleFinished(CurrentFriendlyBattleConfig.BattleId, CurrentMatchConfig, LastMatchResult, (wasSuccess) => { }, () => { });
			}
			CurrentFriendlyBattleConfig = null;
			// Raised with null so listeners know the friendly battle is over.
			OnFriendlyBattleConfigChanged(CurrentFriendlyBattleConfig);
		}
		MatchedNPC = null;
		// Clearing this lets the next StartCampaignMission pass its guard.
		CurrentMatchConfig = null;
		ResetPhotonMatchmakingType ();
		GlobalAppData.instance.DEBUG_ListMatchReward.Clear();
	}

	public void ResetPhotonMatchmakingType()
	{
		MatchmakingType = MatchmakingType.ByTrophyRanking;
	}

	#endregion Match Setup


	#region Scene Management
	/// <summary>
	/// Loads Arena in Multiplayer
	/// </summary>
	public void LoadArenaMP()
	{
		LoadArena(false);
	}

	/// <summary>
	/// Loads Arena in Singleplayer
	/// </summary>
	public void LoadArenaSP()
	{
		LoadArena(true);
	}

	public void LoadArena(bool isSinglePlayer)
	{
		#region Single Player and Connecting Master Client Check
		// This stuff is for control of correct GameState in single player and master client
		if (!isSinglePlayer)
		{
			// The ready count is reset before the master check, so a non-master client also starts
			// counting again from zero.
			PlayerInMatchCount = 0;

			// if we are not the master client, we wait for the master client load
			// the level, and will receive the EventCodeOnRoomPropertiesChanged
			if (!PhotonNetwork.isMasterClient )
			{
				Debug.LogError ("Trying to load a level but we are not a master client.");
				return;
			}
		} 
		#endregion
		// Uses CurrentMatchConfig, so a match setup method must have run before this is called.
		Debug.Log ("Loading level"+CurrentMatchConfig.MatchScene);
		PhotonNetwork.LoadLevel (CurrentMatchConfig.MatchScene);
	}
	#endregion Scene Management

	#region Match Result Calculation

	public void LeaveRoom()
	{
		// Leaves the room by disconnecting from Photon completely, not only the room, and resets
		// the ready count.
		NetLauncher.Instance.Disconnect();
		PlayerInMatchCount = 0;
	}

	public void PostMatchResult(MatchResultType eResult, int destroyedTower, System.Action<int, int> callback)
	{
		var appData = GlobalAppData.instance;
		BackendManager server = appData.GetBackendManager();
		// The NPC id is sent only for NPC matches, and MatchedNPC must be set for them; other
		// types send an empty id.
		string enemyNPCId = CurrentMatchConfig.MatchType == MatchType.MultiplayerVsNPC ? MatchedNPC.NPCId : string.Empty;

		int enemyTrophies = CurrentMatchConfig.EnemyInfo.Trophies;

		// While the battle box is locked, the backend is sent zero destroyed towers.
		if(appData.luckyBoxStatus.IsBattleBoxLocked())
		{
			destroyedTower = 0;
		}

		server.PostMatchResult(eResult, enemyTrophies, destroyedTower, CurrentMatchConfig.MatchType, enemyNPCId, (matchResult) =>
		{
			// If the backend returns no result, the callback is never called, so trophy updates
			// waiting on it do not happen.
			if (matchResult != null)
			{
				LogUtil.Info("[SSLog] PostMatchResult is done.  enemyTrophies: " + enemyTrophies + " earned: " + matchResult.earnedTrophies);

				switch (eResult)
				{
				    case MatchResultType.Lose:
				    case MatchResultType.Win:
				    case MatchResultType.Draw:
				        // For a win, loss or draw, the new trophy total is posted to the
				        // leaderboard first, and the caller hears back only after that post
				        // completes.
				        int trophies = matchResult.totalTrophies;
				        server.PostLeaderboardScore(trophies, () =>
				        {
				            LogUtil.Info("PostLeaderboardScore is done.");
				            callback(matchResult.totalTrophies, matchResult.earnedTrophies);
				        });
				        break;
				    default:
				        callback(matchResult.totalTrophies, matchResult.earnedTrophies);
				        break;
				}
			}
		});
	}
		
	
	#endregion

	#region PHOTON CALLBACKS

	public override void OnLeftRoom()
	{
	}
	
	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		Debug.Log("OnPhotonPlayerConnected() " + newPlayer.name); // not seen if you're the player connecting

		// When the second player joins, the master client loads the arena two seconds later; other
		// clients wait for the master to load.
		if (PhotonNetwork.playerList.Length == 2 && PhotonNetwork.isMasterClient)
		{
			Invoke("LoadArenaMP", 2);
		}

		OnPlayerConnected(PhotonNetwork.playerList.Length);
	}
	
	public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		Debug.Log("OnPhotonPlayerDisconnected() " + otherPlayer.name); // seen when other disconnects
		Debug.Log("Am in room:"+PhotonNetwork.inRoom);
		if (Level.Instance != null)
		{
			// The level gets the chance to react to the leaver before this client disconnects as
			// well.
			Level.Instance.HandlePlayerLeft ();
		}
		LeaveRoom();
	}
	
	public override void OnCreatedRoom()
	{
		Debug.Log("OnCreatedRoom()");
		IsSinglePlayer = false;
	}
	
	public override void OnJoinedRoom()
	{
		// The master client always plays Player1 and the joining client plays Player2;
		// HandleLevelLoaded applies the same rule again.
		if (PhotonNetwork.isMasterClient)
		{
			PlayerFaction = PlayerSlot.Player1;
		}
		else
		{
			PlayerFaction = PlayerSlot.Player2;
		}
		Debug.Log("OnJoinedRoom()");
		OnPlayerConnected(PhotonNetwork.playerList.Length);
	}

	public void FireTutorialMatchStart(string missionId)
	{
		OnTutorialMatchStarts(missionId);
	}

	public void FireTutorialMatchEnd(string missionId)
	{
		// Reads LastMatchResult, so the match result must be stored before this fires.
		OnTutorialMatchEnds(missionId, LastMatchResult.PlayerWon);
	}

	public override void OnJoinedLobby()
	{
		Debug.Log("OnJoinedLobby()");
		OnPhotonLobbyJoined();
	}

	/// <summary>
	/// Marks the Player Ready for Match
	/// If the client is Playing in MP marks all available clients as ready
	/// </summary>
	public void HandleLevelLoaded()
	{
		Debug.Log ("HandleLevelLoaded() is called.");
		if(IsSinglePlayer)
		{
			PlayerFaction = PlayerSlot.Player1;
		}
		else
		{
			if(PhotonNetwork.isMasterClient)
			{
				PlayerFaction = PlayerSlot.Player1;
			}
			else
			{
				PlayerFaction = PlayerSlot.Player2;
			}
		}

		if(IsSinglePlayer == true)
		{
			RPCPlayerLoadedLevel(); //set local
		}
		else
		{
			// Sent to all clients, the sender included, so in a two-player match each client runs
			// the RPC twice and its count reaches 2 once both have loaded.
			photonView.RPC("RPCPlayerLoadedLevel", PhotonTargets.All); // set all
		}
	}

	/// <summary>
	/// Mainly For MP: Check for other Player Ready State
	/// </summary>
	[PunRPC]
	void RPCPlayerLoadedLevel()
	{
		Debug.Log ("RPCLevelLoaded() is called.");
		// Counts loaded players since LoadArena or LeaveRoom last reset the count; listeners
		// compare the new value against the expected player count.
		PlayerInMatchCount += 1;
		OnPlayerInMatchCountChanged(PlayerInMatchCount);
	}
	#endregion

	#region SCENE LOAD/UNLOAD
	public void HideIntroScene()
	{
		SceneManager.UnloadSceneAsync (c_sceneMainMenu);
	}

	public void HideCampaignScene()
	{
		SceneManager.UnloadSceneAsync (c_campaign);
	}
	
	public void LoadMatchScene()
	{
		// Additive, so the scenes already loaded stay in place until they are unloaded.
		SceneManager.LoadScene (c_sceneGamePlay, LoadSceneMode.Additive);// make sure scene name is exactly same as of the scene
	}

	/// <summary>
	/// Transition To Load Match Screen
	/// </summary>
	public void GoToLoadMatchScene()
	{
		// The literal matches c_sceneLoading, which HideLoadScene looks for when it removes this
		// scene.
		SceneManager.LoadScene ("LoadToMatchScene", LoadSceneMode.Additive);

	}

	/// <summary>
	/// Called from load to match scene
	/// </summary>
	public void HideLoadScene()
	{
		// The loading scene is unloaded only when it is found among the loaded scenes.
		for(int i=0;i<SceneManager.sceneCount;i++)
		{
			if(SceneManager.GetSceneAt(i).name == c_sceneLoading)
			{
				SceneManager.UnloadSceneAsync (c_sceneLoading);//you should not unload the active scene!
			}
		}
	}

	public void GoToMainMenu()
	{
		SceneManager.LoadScene (c_sceneMainMenu);
	}

	public void GoToTutorialMenu()
	{
		SceneManager.LoadScene (c_tutorialMenu);
	}

	public void GoToCampaignMenu()
	{
		SceneManager.LoadScene (c_campaign);
	}

	public void GoToChallengeMenu()
	{
		// Sets the flag that opens the challenge screen only while the challenge is still running;
		// the main menu reads it after it loads.
		if (!ChallengeManager.ChallengeEnded)
		{
			GlobalAppData.instance.bOpenChallenges = true;
		}
		SceneManager.LoadScene (c_sceneMainMenu);
	}

	public void GoToReturnFromMatchScene()
	{
		SceneManager.LoadScene(c_ReturnFromMatch);
	}

	public void HandleReturnedFromMatch()
	{
		AchievementDataCollectorHandler.Instance.UpdateBackendWithCollectedData();
	}

	public void FireOnMatchLoaded()
	{
		OnMatchSceneLoaded ();
	}

	public void FireOnMenuLoaded()
	{
		OnMenuLoaded ();
	}

	#endregion


	#region Utility
	/// <summary>
	/// Maps a mode to the scene name used as the friendly-battle match level; Random and unknown
	/// modes throw.
	/// </summary>
	public static string GetSceneNameForGameMode(GameMode mode)
	{
		switch (mode)
		{
            case GameMode.Siege:
                return "OneVsOneSiege2lanes";
            case GameMode.Domination:
                return "OneVsOneDomination_02";
            case GameMode.Conquest:
                return "OneVsOneConquest";
            case GameMode.Random:
            default:
                throw new System.Exception("GameManager: Unhandled gamemode to get match scene for: " + mode.ToString());
        }
	}

	#endregion Utility

	#region Campaign Decides match reward based on the match result

	public void ListMatchReward()
	{
		// Records the match type for a won match, but only when tournament settings are off, so
		// challenge and friendly wins are skipped.
		if (LastMatchResult.PlayerWon  && !CurrentMatchConfig.UseTournamentSettings) {
			GlobalAppData.instance.DEBUG_ListMatchReward.Add (CurrentMatchConfig.MatchType);
		}
	}

	#endregion

	#region ADJUST TROPHY AND CHALLENGE STATUS
	public void AdjustPlayerTrophiesIfNecessary()
	{
		// Trophies change only outside campaign mode and without tournament settings, so
		// challenges and friendly battles are skipped.
		var match_campaign_mode = CurrentMatchConfig.MatchMode == MatchMode.Campaign;
		bool adjustTrophies = (!match_campaign_mode && !CurrentMatchConfig.UseTournamentSettings);

		// If we need to adjust the player trophies...
		if (adjustTrophies)
		{
			// LocalPlayerBattlePoints is passed as the destroyed-tower count; the result and
			// profile are updated only if the backend call succeeds.
			PostMatchResult(LastMatchResult.Result, LastMatchResult.LocalPlayerBattlePoints, (totalTrophies, earnedTrophies) =>
			{
				OnPlayerTrophiesAdjusted(earnedTrophies);
				LastMatchResult.AdjustedPlayerTrophies = earnedTrophies;
				LastMatchResult.CalculatedPlayerTrophyChange = true;
				GlobalAppData.instance.playerProfile.trophies = totalTrophies;
			});
		}
	}

	public void AdjustChallengeStatus(string challengeInstanceID)
	{
		BackendManager backend = BackendManager.Instance;
		backend.PostChallengeMatchResult(LastMatchResult.Result, challengeInstanceID, (PostChallengeMatchResultResult result) =>
		{   
			// A null result leaves the challenge state as it was; an ended challenge also turns
			// off the open-challenges flag.
			if(result != null)
			{
				ChallengeManager.ChallengeEnded = result.ended;
				if( ChallengeManager.ChallengeEnded )
				{
					GlobalAppData.instance.bOpenChallenges = false;
				}
			}
		});
	}
	#endregion
}
