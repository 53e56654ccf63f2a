using System;
using ExitGames.Client.Photon;
using Warzone.System;
using UnityEngine;

public class NetLauncher : Photon.PunBehaviour
{
    /// <summary>
    /// Event called when the player joined a Lobby.
    /// </summary>
    public event Action OnLobbyJoined = () => { };

    /// <summary>
    /// Event called when network connection could not be established.
    /// </summary>
    public event Action OnPhotonConnectFailed = () => { };

    /// <summary>
    /// Event called when the network connection was successfully established.
    /// </summary>
    public event Action OnPhotonConnectedToMaster = () => { };

    /// <summary>
    /// Event called when the network connection was closed.
    /// </summary>
    public event Action OnPhotonDisconnected = () => { };

    #region Management Variables

    /// <summary>
    /// Singleton Instance.
    /// </summary>
    public static NetLauncher Instance { get; set; }

    /// <summary>
    /// The byte cast keeps only the low 8 bits, so the configured value must stay within 0–255.
    /// </summary>
    private byte MaxPlayersPerRoom { get { return (byte)GameManager.Instance.MaxPlayerPerRoom; } }

    /// <summary>
    /// The max amount of tries to match into a room with similar numbers before creating the room. 
    /// </summary>
    public int MaxMatchAttempts = 11;

    /// <summary>
    /// The factor by which the amount of trophies to be used for finding/creating a room increases with each attempt.
    /// </summary>
    public int TrophyRangeIncreasePerAttempt = 50;

    /// <summary>
    /// The factor by which the amount of points to be used for finding/creating a room increases with each attempt.
    /// </summary>
    public int ChallengePointRangeIncreasePerAttempt = 10;

    /// <summary>
    /// Indicating if PhotonNetwork is already initialized.
    /// </summary>
    static bool isPhotonInitialized = false;

    /// <summary>
    /// The PUN log level. 
    /// </summary>
    public PhotonLogLevel logLevel = PhotonLogLevel.Informational;

    /// <summary>
    /// The time to wait until the network launcher cancels the friendly battle automatically, if this is the client.   
    /// </summary>
    public int WaitTimeBeforeCancellingAcceptedFriendlyBattle;

    /// <summary>
    /// StippedDown version of MatchConfig that is used to make the back end aware of which type of battle is being started.
    /// </summary>                                          
    private MatchmakingType CurrentMatchmakingType { get { return GameManager.Instance.MatchmakingType; } }

    /// <summary>
    /// The amount of match finding tries that is already done.
    /// </summary>
    private int AlreadyTriedMatchAttempts;

    /// <summary>
    /// Timer to use for setting a timeout for when a friendly battle challenge has to be accepted.
    /// </summary>
    Stopwatch FriendlyBattleAcceptTimer;
    #endregion Management Variables

    /// <summary>
    /// Is responsible for initializing the network, and takes care of the main matchmaking.
    /// </summary>
    void Awake()
    {
        // The first instance becomes the singleton and survives scene loads; later copies destroy
        // themselves.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            DestroyImmediate(this.gameObject);
        }

        // Skip the if statement if already initialized, possibility is that photon won't reconnect on main menu.
        if (!isPhotonInitialized)
        {
            // PUN settings are static, so they are applied once per app run; a launcher created by
            // a reloaded scene skips this block.
            PhotonNetwork.logLevel = this.logLevel;
            PhotonNetwork.autoJoinLobby = false;
            // The master client's level loads are followed by the other players in the room.
            PhotonNetwork.automaticallySyncScene = true;
            PhotonNetwork.autoJoinLobby = true;
            // A player's networked objects stay in the room after that player leaves.
            PhotonNetwork.autoCleanUpPlayerObjects = false;
            isPhotonInitialized = true;
        }
    }

    private void SetLocalPlayerName(string value)
    {
        PhotonNetwork.playerName = value;
        Debug.Log("New photon player name is " + value);
    }

    /// <summary>
    /// Updates this instance - needed for stopwatches.
    /// </summary>
    void Update()
    {
        // The stopwatch advances only when ticked here; without this the friendly battle timeout
        // would never fire.
        if (FriendlyBattleAcceptTimer != null && FriendlyBattleAcceptTimer.IsRunning)
        {
            FriendlyBattleAcceptTimer.UpdateTime();
        }
    }

    void OnDestroy()
    {
        // Only the active singleton clears the reference, so a destroyed duplicate cannot unset
        // it.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    #region Main Matchmaking
    /// <summary>
    /// Starts matchmaking for the current matchmaking type.
    /// </summary>
    public void JoinRoom()
    {
        // The name becomes part of generated room names. The room creation methods switch it to
        // "Host".
        SetLocalPlayerName("Guest");

        switch (CurrentMatchmakingType)
        {
            case MatchmakingType.Random:
                FindRandomMatch();
                break;

            case MatchmakingType.ByTrophyRanking:
                int playerTrophies = GlobalAppData.instance.playerProfile.trophies;
                // Resetting the counter restarts the widening search from the narrowest range on
                // each new matchmaking run.
                AlreadyTriedMatchAttempts = 0;
                // With range 0 the strict comparisons in the filter match no room, so this first
                // try always fails and starts the widening search in HandleCouldntFindMatch.
                FindSpecifiedMatch(range: 0, comparedValue: playerTrophies, group: MatchmakingGroup.Default);
                break;

            case MatchmakingType.MatchForChallenge:
                // Challenge matching always compares against 0 points, so these rooms are told
                // apart mainly by the group and pool id.
                int points = 0;
                AlreadyTriedMatchAttempts = 0;
                FindSpecifiedMatch(range: 0, comparedValue: points, group: MatchmakingGroup.Challenge);
                break;

            case MatchmakingType.MatchWithFriend:
                if (GameManager.Instance.CurrentFriendlyBattleConfig.IsHost)
                {
                    CreateRoomForFriendlyBattle(GameManager.Instance.CurrentFriendlyBattleConfig.RoomId);
                }
                else //client
                {
                    // Client only: if the host's room is not joined before this timer runs out,
                    // the battle is cancelled through the backend.
                    FriendlyBattleAcceptTimer = new Stopwatch();
                    FriendlyBattleAcceptTimer.Start(WaitTimeBeforeCancellingAcceptedFriendlyBattle);
                    FriendlyBattleAcceptTimer.OnTimeIsUp += HandleFriendlyBattleAcceptWaitTimeOver;
                    FindMatchForFriendlyBattle(GameManager.Instance.CurrentFriendlyBattleConfig.RoomId);
                }
                break;

            default:
                break;
        }
    }

    private static void FindRandomMatch()
    {
        //Try joining random room.
        PhotonNetwork.JoinRandomRoom();
        return;
    }


    /// <summary>
    /// Builds an SQL lobby filter over the properties set in CreateRoomForRankedMatch: C0 holds
    /// points, C1 the group name, C2 the challenge pool id. For example, value 1000 and range 100
    /// give "(900 &lt; C0 AND C0 &lt;1100) AND (C1 = "Default")". Both bounds are exclusive.
    /// </summary>
    private void FindSpecifiedMatch(int range, int comparedValue, MatchmakingGroup group)
    {
        ProfileData playerData = GlobalAppData.instance.playerProfile;

        int lowerValue = comparedValue - range;
        int upperValue = comparedValue + range;

        Debug.Log("Trying to find match in range: " + lowerValue + " - " + upperValue);

        TypedLobby typedLobby = new TypedLobby("WarzoneLobby", LobbyType.SqlLobby);

        string sqlLobbyFilter = string.Empty;
        sqlLobbyFilter = "(" + lowerValue + " < C0 AND C0 <" + upperValue + ") AND ";
        sqlLobbyFilter += "(C1 = \"" + group.ToString() + "\")";

        if (group == MatchmakingGroup.Challenge)
        {
            string poolId = GameManager.Instance.CurrentMatchConfig.ChallengeMatchPoolId;
            // Challenge rooms must also share the pool id, which matches the C2 property set on
            // creation.
            sqlLobbyFilter += " AND ( C2 = \"" + poolId + "\")";
        }

        // A failure arrives in OnPhotonRandomJoinFailed, which widens the range or creates a room.
        PhotonNetwork.JoinRandomRoom(null, MaxPlayersPerRoom, MatchmakingMode.FillRoom, typedLobby, sqlLobbyFilter);

        return;
    }

    private void FindMatchForFriendlyBattle(string roomId)
    {
        Debug.Log("NetLauncher: Trying to find room for friendly battle with id: " + roomId);
        // Fails through OnPhotonJoinRoomFailed while the host's room does not exist yet; that
        // handler tries again.
        PhotonNetwork.JoinRoom(roomId);
    }

    #endregion Main Matchmaking

    /// <summary>
    /// Calls the appropriate method to create a new room for the current matchmaking type.
    /// </summary>
    private void HandleCouldntFindMatch()
    {
        switch (CurrentMatchmakingType)
        {
            case MatchmakingType.Random:
                CreateRoomForRandomMatch();
                break;

            case MatchmakingType.ByTrophyRanking:
                int playerTrophies = GlobalAppData.instance.playerProfile.trophies;
                AttemptToMatchByPointsOrCreate(playerTrophies, TrophyRangeIncreasePerAttempt, MatchmakingGroup.Default);
                break;

            case MatchmakingType.MatchForChallenge:
                int points = 0;
                AttemptToMatchByPointsOrCreate(points, ChallengePointRangeIncreasePerAttempt, MatchmakingGroup.Challenge);
                break;

            case MatchmakingType.MatchWithFriend:
                // The client retries until it joins or the accept timer cancels the battle.
                if (!GameManager.Instance.CurrentFriendlyBattleConfig.IsHost)
                {
                    // The client keeps trying to find the host's room
                    FindMatchForFriendlyBattle(GameManager.Instance.CurrentFriendlyBattleConfig.RoomId);
                }
                else // If the host is not able to create the friendly battle battle room thats a problem
                {
                    Debug.LogError("NetLauncher: Couldn't create room for friendly battle!");
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Attempts to find a room with approximately the same number per increase factor. 
    /// If this is the final attempt, then instead create a new ranked room.
    /// </summary>
    /// <param name="playerPoints">Players points.</param>
    /// <param name="rangeIncreaseFactor">The range increase factor at each attempt.</param>
    private void AttemptToMatchByPointsOrCreate(int playerPoints, int rangeIncreaseFactor, MatchmakingGroup group)
    {
        // The range grows linearly. With trophies at 50 per attempt, attempt 1 searches ±50 and
        // attempt 11 searches ±550. After MaxMatchAttempts widened tries, the player creates a
        // room instead.
        if (AlreadyTriedMatchAttempts < MaxMatchAttempts)
        {
            AlreadyTriedMatchAttempts++;
            int currentRange = AlreadyTriedMatchAttempts * rangeIncreaseFactor;
            FindSpecifiedMatch(range: currentRange, comparedValue: playerPoints, group: group);
        }
        else
        {
            CreateRoomForRankedMatch(playerPoints, group);
        }
    }

    #region Room Creation

    /// <summary>
    /// Random rooms go to the default lobby and carry no filterable properties.
    /// </summary>
    public void CreateRoomForRandomMatch()
    {
        string roomName = GenerateRoomName();

        PhotonNetwork.CreateRoom(roomName,
                            new RoomOptions
                            {
                                MaxPlayers = MaxPlayersPerRoom
                            },
                            null);
    }

    private void CreateRoomForRankedMatch(int playerPoints, MatchmakingGroup group)
    {
        SetLocalPlayerName("Host");

        RoomOptions roomOptions = new RoomOptions();
        roomOptions.MaxPlayers = MaxPlayersPerRoom;

        // Only the properties listed here are visible to SQL lobby filters. C2 is added only for
        // challenge rooms.
        string[] usedLobbyProperties = new string[] { "C0", "C1" };

        if (group == MatchmakingGroup.Challenge)
        {
            usedLobbyProperties = new string[] { "C0", "C1", "C2" };
        }

        roomOptions.CustomRoomPropertiesForLobby = usedLobbyProperties;

        TypedLobby typedLobby = new TypedLobby("WarzoneLobby", LobbyType.SqlLobby);

        string roomName = GenerateRoomName();

        // C0 stores the creator's points, so later searchers are matched against the host's value.
        roomOptions.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable
        {
            { "C0", playerPoints },
            { "C1", group.ToString() }
        };

        if (group == MatchmakingGroup.Challenge)
        {
            roomOptions.CustomRoomProperties["C2"] = GameManager.Instance.CurrentMatchConfig.ChallengeMatchPoolId;
        }

        PhotonNetwork.CreateRoom(roomName, roomOptions, typedLobby);
    }

    public void CreateRoomForFriendlyBattle(string roomId)
    {
        SetLocalPlayerName("Host");
        Debug.Log("NetLauncher: Creating room for friendly battle with id: " + roomId);
        var roomOptions = new RoomOptions
        {
            MaxPlayers = MaxPlayersPerRoom
        };
        // The shared room id is used as the room name, so the client can join it by name.
        string roomName = roomId;
        PhotonNetwork.CreateRoom(roomName, roomOptions, null);
    }

    #endregion

    #region Photon Connection

    /// <summary>
    /// Connects to photon, or joins the lobby if already connected.
    /// </summary>
    public void StartPhotonMatch()
    {
        // Does nothing when already connected and inside a lobby.
        if (!PhotonNetwork.connected)
        {
            Connect();
        }
        else if (!PhotonNetwork.insideLobby)
        {
            PhotonNetwork.JoinLobby();
        }
    }

    /// <summary>
    /// Connects this instance to the server by using our versioning and naming.
    /// </summary>
    private void Connect()
    {
        // Grab the current game version for matchmaking.
        string gameVersion = GameVersion.GetMatchmakingVersionAsString();

        // Photon keeps players with different version strings apart, so only clients with the same
        // matchmaking version meet.
        PhotonNetwork.ConnectUsingSettings(gameVersion);

        SetLocalPlayerName("Guest");
    }

    /// <summary>
    /// Photon callback - called when Join Lobby is successfully executed.
    /// </summary>
    public override void OnJoinedLobby()
    {
        //Call event OnLobbyJoined, because from here the launcher knows it finally joined the lobby
        OnLobbyJoined();
        //JoinRoom only supposed to be called when Player enters Lobby or OnJoinedLobby(), thats why in Online Mode this method is put here
        JoinRoom();
    }

    /// <summary>
    /// Photon useful callback - called when matchmaking tries to join a room but fails.
    /// </summary>
    /// <param name="codeAndMsg">Message of the failed try.</param>
    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        Debug.Log("Join random room failed.");
        HandleCouldntFindMatch();
    }

    /// <summary>
    /// Photon callback - called when matchmaking didn't succeed.
    /// </summary>
    /// <param name="codeAndMsg">Message of when it didn't join the room.</param>
    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        Debug.Log("Join room failed.");

        // Retries the same room id while a friendly battle config is set, until the room is joined
        // or the accept timer cancels the battle.
        if (GameManager.Instance.CurrentFriendlyBattleConfig != null)
        {
            FindMatchForFriendlyBattle(GameManager.Instance.CurrentFriendlyBattleConfig.RoomId);
        }
    }

    public override void OnJoinedRoom()
    {
        Debug.Log("NetLauncher: Successfully joined Room");
        if (GameManager.Instance.CurrentFriendlyBattleConfig != null
            && !GameManager.Instance.CurrentFriendlyBattleConfig.IsHost)
        {
            // Joining in time stops the timeout so the battle is not cancelled.
            StopFriendlyBattleAcceptTimer();
        }
    }

    /// <summary>
    /// Leaves the player from room - will result in PUN callback OnLeftRoom.
    /// </summary>
    public void LeaveRoom()
    {
        PhotonNetwork.LeaveRoom();
    }

    /// <summary>
    /// Photon callback - called when local player has left the room. Will trigger disconnect.
    /// </summary>
    public override void OnLeftRoom()
    {
        // Leaving a room always ends the connection; the next match reconnects through
        // StartPhotonMatch.
        PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// Closes the connection to photon.
    /// </summary>
    public void Disconnect()
    {
        PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// Photon callback - called when a room was successfully created.
    /// </summary>
    public override void OnCreatedRoom()
    {
        Debug.Log("NetLauncher: OnCreatedRoom() was called by PUN");
    }

    /// <summary>
    /// Photon callback - called when you disconnect from any Photon Server.
    /// </summary>
    public override void OnDisconnectedFromPhoton()
    {
        Debug.Log("NetLauncher: OnDisconnectedFromPhoton() was called by PUN");
        OnPhotonDisconnected.Invoke();
    }

    /// <summary>
    /// Photon callback - called when connection to the master was successful.
    /// </summary>
    public override void OnConnectedToMaster()
    {
        Debug.Log("NetLauncher: OnConnectedToMaster() was called by PUN");
        OnPhotonConnectedToMaster.Invoke();
    }

    /// <summary>
    /// Photon useful callback - called when photon connection failed.
    /// </summary>
    /// <param name="cause">Cause why the connection failed.</param>
    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        Debug.Log("NetLauncher: Failed to connect to photon.");
        OnPhotonConnectFailed.Invoke();
    }

    #endregion Photon Connection

    /// <summary>
    /// Gets the current local time and applies a unique separator between.
    /// </summary>
    /// <returns>The generated room name.</returns>
    private static string GenerateRoomName()
    {
        DateTime date = GlobalAppData.instance.GetCorrectedLocalTime();

        // The name is the player name, "@" and the corrected local time in default ToString
        // format, which depends on the device culture.
        return PhotonNetwork.playerName + "@" + date.ToString();
    }

    #region Friendly Battle Stuff

    private void HandleFriendlyBattleAcceptWaitTimeOver()
    {
        StopFriendlyBattleAcceptTimer();
        CancelFriendlyBattle();
    }

    private void StopFriendlyBattleAcceptTimer()
    {
        // Unsubscribes before dropping the reference so the handler cannot run again for this
        // stopwatch.
        FriendlyBattleAcceptTimer.OnTimeIsUp -= HandleFriendlyBattleAcceptWaitTimeOver;
        FriendlyBattleAcceptTimer = null;
    }

    // Cancels an accepted friendly battle if the other side did not create a battle in time
    private void CancelFriendlyBattle()
    {
        // The cancel result is ignored; local cleanup runs at once without waiting for the
        // backend.
        BackendManager.Instance.ClanCancelFriendlyBattleRquest(
            battleId: GameManager.Instance.CurrentFriendlyBattleConfig.BattleId,
            successCallback: (bool wasSuccess) => { },
            errorCallback: () => { }
            );

        GameManager.Instance.AfterMatchCleanup();
    }

    #endregion Friendly Battle Stuff
}
