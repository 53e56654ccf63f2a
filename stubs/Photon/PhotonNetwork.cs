// Stand-in for PUN classic's PhotonNetwork. The Photon cloud is a game's server; this is a plain
// in-process stand-in for it: a room service inside this process in which the local player is the
// only player and the master client of any room it creates. Each operation is answered on a later
// frame (Engine.BeforeUpdate) with PUN's callbacks, sent by name to every object of the scene as
// PUN does with SendMessage. No second player ever arrives.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
    private class Room
    {
        public string Name;
        public byte MaxPlayers;
        public TypedLobby Lobby;
        public Hashtable Properties;
        public readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();
        public int MasterClientId;
        public int LastActorNumber;
    }

    public static PhotonLogLevel logLevel;
    public static bool autoJoinLobby;
    public static bool automaticallySyncScene;
    public static bool autoCleanUpPlayerObjects;

    private static PhotonPlayer localPlayer;
    private static ConnectionState state;
    private static bool lobbyJoined;
    private static TypedLobby lobby;
    private static Room currentRoom;
    private static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
    private static readonly List<Action> pending = new List<Action>();

    static PhotonNetwork()
    {
        Reset();
    }

    [ModuleInitializer]
    internal static void Hook()
    {
        Engine.BeforeUpdate += RunPending;
        Engine.OnReset += Reset;
    }

    private static void Reset()
    {
        logLevel = PhotonLogLevel.ErrorsOnly;
        autoJoinLobby = true;
        automaticallySyncScene = false;
        autoCleanUpPlayerObjects = true;
        localPlayer = new PhotonPlayer { name = "" };
        state = ConnectionState.Disconnected;
        lobbyJoined = false;
        lobby = null;
        currentRoom = null;
        rooms.Clear();
        pending.Clear();
    }

    public static PhotonPlayer player { get { return localPlayer; } }

    public static string playerName
    {
        get { return localPlayer.name; }
        set { localPlayer.name = value; }
    }

    public static ConnectionState connectionState { get { return state; } }
    public static bool connected { get { return state == ConnectionState.Connected; } }
    public static bool insideLobby { get { return lobbyJoined; } }
    public static bool inRoom { get { return currentRoom != null; } }
    public static bool isMasterClient { get { return currentRoom != null && currentRoom.MasterClientId == localPlayer.ID; } }

    /// <summary>The players of the current room; empty outside a room.</summary>
    public static PhotonPlayer[] playerList
    {
        get { return currentRoom == null ? new PhotonPlayer[0] : currentRoom.Players.ToArray(); }
    }

    /// <summary>
    /// This stub ignores gameVersion. In PUN it keeps clients that connect with different game
    /// versions from meeting each other.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (state != ConnectionState.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed: already " + state + ".");
            return false;
        }
        state = ConnectionState.Connecting;
        Later(() =>
        {
            if (state != ConnectionState.Connecting) return;
            state = ConnectionState.Connected;
            ArriveOnMaster();
        });
        return true;
    }

    /// <summary>With autoJoinLobby PUN joins the default lobby instead of calling OnConnectedToMaster.</summary>
    private static void ArriveOnMaster()
    {
        if (autoJoinLobby)
        {
            EnterLobby(null);
        }
        else
        {
            Send("OnConnectedToMaster", null);
        }
    }

    public static bool JoinLobby()
    {
        return JoinLobby(null);
    }

    public static bool JoinLobby(TypedLobby typedLobby)
    {
        if (!ReadyFor("JoinLobby")) return false;
        EnterLobby(typedLobby);
        return true;
    }

    private static void EnterLobby(TypedLobby typedLobby)
    {
        Later(() =>
        {
            if (!connected || currentRoom != null) return;
            lobbyJoined = true;
            lobby = typedLobby;
            Send("OnJoinedLobby", null);
        });
    }

    public static bool JoinRandomRoom()
    {
        return JoinRandomRoom(null, 0, MatchmakingMode.FillRoom, null, null);
    }

    /// <summary>
    /// Joins an open room of the lobby that matches the expected size and properties. A room lives
    /// only while the local player is in it, and matchmaking is refused inside a room, so no room is
    /// found and OnPhotonRandomJoinFailed follows; SQL lobby filters are therefore not evaluated.
    /// </summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter)
    {
        if (!ReadyFor("JoinRandomRoom")) return false;
        TypedLobby searched = typedLobby ?? lobby;
        Later(() =>
        {
            if (!connected || currentRoom != null) return;
            foreach (var room in rooms.Values)
            {
                if (IsFull(room) || LobbyName(room.Lobby) != LobbyName(searched)) continue;
                if (expectedMaxPlayers != 0 && room.MaxPlayers != expectedMaxPlayers) continue;
                if (!HasProperties(room, expectedCustomRoomProperties)) continue;
                Enter(room);
                Send("OnJoinedRoom", null);
                return;
            }
            Send("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" });
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!ReadyFor("JoinRoom")) return false;
        Later(() =>
        {
            if (!connected || currentRoom != null) return;
            Room room;
            if (roomName == null || !rooms.TryGetValue(roomName, out room))
            {
                Send("OnPhotonJoinRoomFailed", new object[] { (short)32758, "Game does not exist" });
            }
            else if (IsFull(room))
            {
                Send("OnPhotonJoinRoomFailed", new object[] { (short)32765, "Game full" });
            }
            else
            {
                Enter(room);
                Send("OnJoinedRoom", null);
            }
        });
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!ReadyFor("CreateRoom")) return false;
        string name = roomName ?? Guid.NewGuid().ToString();
        RoomOptions options = roomOptions ?? new RoomOptions();
        TypedLobby roomLobby = typedLobby ?? lobby;
        Later(() =>
        {
            if (!connected || currentRoom != null) return;
            if (rooms.ContainsKey(name))
            {
                Send("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." });
                return;
            }
            var room = new Room
            {
                Name = name,
                MaxPlayers = options.MaxPlayers,
                Lobby = roomLobby,
                Properties = options.CustomRoomProperties ?? new Hashtable(),
            };
            rooms[name] = room;
            Enter(room);
            Send("OnCreatedRoom", null);
            Send("OnJoinedRoom", null);
        });
        return true;
    }

    /// <summary>Leaves the room, then returns to the master server (and its lobby with autoJoinLobby).</summary>
    public static bool LeaveRoom()
    {
        if (currentRoom == null)
        {
            Debug.LogWarning("PhotonNetwork.LeaveRoom() failed: not in a room.");
            return false;
        }
        Later(() =>
        {
            if (currentRoom == null) return;
            Exit();
            Send("OnLeftRoom", null);
            Later(() =>
            {
                if (connected && currentRoom == null) ArriveOnMaster();
            });
        });
        return true;
    }

    /// <summary>Leaves any room (OnLeftRoom) and then the server (OnDisconnectedFromPhoton).</summary>
    public static void Disconnect()
    {
        if (state == ConnectionState.Disconnected || state == ConnectionState.Disconnecting) return;
        state = ConnectionState.Disconnecting;
        Later(() =>
        {
            lobbyJoined = false;
            lobby = null;
            if (currentRoom != null)
            {
                Exit();
                Send("OnLeftRoom", null);
            }
            state = ConnectionState.Disconnected;
            Send("OnDisconnectedFromPhoton", null);
        });
    }

    /// <summary>
    /// This stub only loads the scene. In PUN, LoadLevel also pauses the message queue. When the
    /// master client has automaticallySyncScene set, PUN also makes the other clients in the room
    /// load the same scene.
    /// </summary>
    public static void LoadLevel(string levelName)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);
    }

    private static bool ReadyFor(string operation)
    {
        if (!connected || currentRoom != null)
        {
            Debug.LogError(operation + "() failed: the client is not on the master server (" + state + (currentRoom != null ? ", in a room" : "") + ").");
            return false;
        }
        return true;
    }

    private static bool IsFull(Room room)
    {
        return room.MaxPlayers != 0 && room.Players.Count >= room.MaxPlayers;
    }

    private static string LobbyName(TypedLobby typedLobby)
    {
        return typedLobby == null ? "" : typedLobby.Name ?? "";
    }

    private static bool HasProperties(Room room, Hashtable expected)
    {
        if (expected == null) return true;
        foreach (var entry in expected)
        {
            if (!Equals(room.Properties[entry.Key], entry.Value)) return false;
        }
        return true;
    }

    private static void Enter(Room room)
    {
        lobbyJoined = false;
        localPlayer.ID = ++room.LastActorNumber;
        room.Players.Add(localPlayer);
        if (room.MasterClientId == 0) room.MasterClientId = localPlayer.ID;
        currentRoom = room;
    }

    /// <summary>An empty room is closed, as Photon does.</summary>
    private static void Exit()
    {
        currentRoom.Players.Remove(localPlayer);
        if (currentRoom.Players.Count == 0) rooms.Remove(currentRoom.Name);
        currentRoom = null;
        localPlayer.ID = -1;
    }

    private static void Later(Action action)
    {
        pending.Add(action);
    }

    /// <summary>Runs the answers queued before this frame; those they queue wait for the next one.</summary>
    private static void RunPending()
    {
        if (pending.Count == 0) return;
        var due = pending.ToArray();
        pending.Clear();
        foreach (var action in due) action();
    }

    private static void Send(string message, object argument)
    {
        Engine.SendMessageToAll(message, argument);
    }
}
