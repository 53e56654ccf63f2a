// Stand-ins for PUN classic's room, lobby, player and setting types. The Photon cloud is a game's
// server; these belong to a plain in-process stand-in for it (see PhotonNetwork.cs).
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    public string name;
    /// <summary>The actor number in the current room; -1 outside a room.</summary>
    public int ID = -1;
}

public class RoomOptions
{
    public byte MaxPlayers;
    public string[] CustomRoomPropertiesForLobby;
    public Hashtable CustomRoomProperties;
}

public enum LobbyType
{
    Default,
    SqlLobby
}

public class TypedLobby
{
    public string Name;
    public LobbyType Type;

    public TypedLobby(string name, LobbyType type)
    {
        Name = name;
        Type = type;
    }
}

public enum MatchmakingMode
{
    FillRoom
}

/// <summary>The local service never fails to connect, so no cause is ever given.</summary>
public enum DisconnectCause
{
}

public enum PhotonLogLevel
{
    ErrorsOnly,
    Informational
}

public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting
}

public static class SceneManagerHelper
{
    public static string ActiveSceneName
    {
        get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }
    }
}
