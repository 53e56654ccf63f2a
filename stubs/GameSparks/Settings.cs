// Stand-in for the GameSparks SDK's settings and Unity component (GameSparksSettings,
// GameSparksUnity) and its team chat message (GameSparks.Api.Messages.TeamChatMessage).
// The real SDK's connection settings are not used; ServerUrl points at the game's server stand-in.
using System;
using UnityEngine;

// Namespaces the game names only in using lines.
namespace GameSparks.Analytics { internal static class AnalyticsNamespace { } }
namespace GameSparks.RT { internal static class RTNamespace { } }

public class GameSparksSettings : ScriptableObject
{
    static string serverUrl;

    public static GameSparksSettings Instance { get; private set; }
    public static bool PreviewBuild { get; set; }
    public static bool DebugBuild { get; set; }

    /// <summary>Address of the server stand-in: the ALMELIA_SERVER_URL environment variable, else
    /// http://127.0.0.1:5080/.</summary>
    public static string ServerUrl
    {
        get
        {
            if (string.IsNullOrEmpty(serverUrl))
            {
                string setting = Environment.GetEnvironmentVariable("ALMELIA_SERVER_URL");
                serverUrl = string.IsNullOrEmpty(setting) ? "http://127.0.0.1:5080/" : setting;
            }
            return serverUrl;
        }
        set { serverUrl = value != null && !value.EndsWith("/") ? value + "/" : value; }
    }

    public static void SetInstance(GameSparksSettings settings)
    {
        Instance = settings;
    }
}

public class GameSparksUnity : MonoBehaviour
{
    public GameSparksSettings settings;
}

namespace GameSparks.Api.Messages
{
    public class TeamChatMessage
    {
        public string Who { get; set; }
        public string Message { get; set; }
    }
}
