using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zaltavik;

/// <summary>
/// The game's calls to its server. Each goes through AlmeliaAPI.MakeApiCall to an endpoint of its
/// own under AlmeliaAPISettings.BaseUrl; all but the login send the session ticket.
/// </summary>
public static class BackendAPIWrapper
{
    /// <summary>
    /// Environment variable that holds the server's base URL.
    /// </summary>
    public const string SERVER_URL_SETTING = "ALMELIA_SERVER_URL";
    public const string DEFAULT_SERVER_URL = "http://127.0.0.1:5080/";

    private const string KEY_DEVICE_ID = "AlmeliaDeviceID";
    private const float CLAN_NEWS_POLL_SECONDS = 5f;
    private const string CLAN_NEWS_SCRIPT = "CC_GetClanNews";

    private static bool initialized;
    private static readonly List<Action<NewsItem>> clanNewsListeners = new List<Action<NewsItem>>();
    private static AlmeliaAPI clanNewsPollHost;
    /// <summary>
    /// The clan news entries that any answer held, the poll's and the feed's full reloads alike, so
    /// that the poll hands on only those that no answer held before.
    /// </summary>
    private static readonly HashSet<string> seenClanNews = new HashSet<string>();

    public static bool IsAvailable()
    {
        return initialized && AlmeliaWWW.LastCallReachedServer;
    }

    /// <summary>
    /// Sets the base URL from the setting (ALMELIA_SERVER_URL, default this machine's port 5080),
    /// unless it was set before, and starts the HTTP layer.
    /// </summary>
    public static void Initialize()
    {
        if (string.IsNullOrEmpty(AlmeliaAPISettings.BaseUrl))
        {
            string url = Environment.GetEnvironmentVariable(SERVER_URL_SETTING);
            AlmeliaAPISettings.BaseUrl = string.IsNullOrEmpty(url) ? DEFAULT_SERVER_URL : url;
        }
        if (!AlmeliaAPISettings.BaseUrl.EndsWith("/"))
        {
            AlmeliaAPISettings.BaseUrl += "/";
        }
        // GameSparks events go to the same server.
        GameSparksSettings.ServerUrl = AlmeliaAPISettings.BaseUrl;
        AlmeliaAPI.InitializeHttp();
        initialized = true;
    }

    #region LOGIN AND USER DATA
    /// <summary>
    /// Logs in with the request's customID, or else with this device's id. The callback gets null
    /// when the server could not be reached or refused.
    /// </summary>
    public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback)
    {
        if (string.IsNullOrEmpty(request.customID))
        {
            request.customID = GetDeviceID();
        }
        AlmeliaAPI.MakeApiCall<LoginResult>("LoginWithCustomID", request, AlmeliaAPI.AuthType.None, resultCallback,
            (error) =>
            {
                Debug.LogError("[Almelia] Login failed: " + error);
                resultCallback(null);
            });
    }

    /// <summary>
    /// Without an error callback, an error gives a result whose userData is null.
    /// </summary>
    public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<string> errorCallback = null)
    {
        AlmeliaAPI.MakeApiCall<GetUserDataResult>("GetUserData", request, AlmeliaAPI.AuthType.LoginSession, resultCallback,
            errorCallback ?? ((error) => resultCallback(new GetUserDataResult())));
    }

    public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<string> errorCallback)
    {
        AlmeliaAPI.MakeApiCall("UpdateUserData", request, AlmeliaAPI.AuthType.LoginSession, resultCallback, errorCallback);
    }

    public static void SocialDisconnect(SocialServiceType socialType, Action<bool> resultCallback)
    {
        var request = new SocialDisconnectRequest() { socialType = (int)socialType };
        AlmeliaAPI.MakeApiCall<SocialDisconnectResult>("SocialDisconnect", request, AlmeliaAPI.AuthType.LoginSession,
            (result) => resultCallback(result.success),
            (error) => resultCallback(false));
    }

    private static string GetDeviceID()
    {
        string id = PlayerPrefs.GetString(KEY_DEVICE_ID, string.Empty);
        if (string.IsNullOrEmpty(id))
        {
            id = Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString(KEY_DEVICE_ID, id);
            PlayerPrefs.Save();
        }
        return id;
    }
    #endregion

    #region CLOUD CODE
    /// <summary>
    /// Runs a server script. A failed call reaches errorCallback with E_LoginFailed when the
    /// session was refused.
    /// </summary>
    public static void CallCloudCode(CloudCodeRequest request, Action<CloudCodeResult> resultCallback, Action<string, BackendErrorCode> errorCallback)
    {
        AlmeliaAPI.MakeApiCall<CloudCodeResult>("CallCloudCode", request, AlmeliaAPI.AuthType.LoginSession,
            (result) =>
            {
                result.ParseRawResult();
                if (resultCallback != null)
                {
                    resultCallback(result);
                }
                if (request.scriptName == CLAN_NEWS_SCRIPT)
                {
                    NewClanNews(result);
                }
            },
            (error) =>
            {
                if (errorCallback != null)
                {
                    errorCallback(error, BackendErrorCode.E_LoginFailed);
                }
                else
                {
                    Debug.LogError("[Almelia] " + request.scriptName + " failed: " + error);
                }
            });
    }
    #endregion

    #region LUCKY BOXES AND MATCH RESULTS
    public static void CollectLuckyBox(CollectLuckyBoxRequest request, Action<CollectLuckyBoxResult> resultCallback, Action<string> errorCallback)
    {
        AlmeliaAPI.MakeApiCall("CollectLuckyBox", request, AlmeliaAPI.AuthType.LoginSession, resultCallback, errorCallback);
    }

    public static void OpenLuckyBox(OpenLuckyBoxRequest request, Action<OpenLuckyBoxResult> resultCallback, Action<string> errorCallback)
    {
        AlmeliaAPI.MakeApiCall("OpenLuckyBox", request, AlmeliaAPI.AuthType.LoginSession, resultCallback, errorCallback);
    }

    public static void GetLuckyBoxStatus(GetLuckyBoxStatusRequest request, Action<GetLuckyBoxStatusResult> resultCallback, Action<string> errorCallback)
    {
        AlmeliaAPI.MakeApiCall("GetLuckyBoxStatus", request, AlmeliaAPI.AuthType.LoginSession, resultCallback, errorCallback);
    }

    public static void PostMatchResult(PostMatchResultRequest request, Action<PostMatchResultResult> resultCallback, Action<string> errorCallback)
    {
        AlmeliaAPI.MakeApiCall("PostMatchResult", request, AlmeliaAPI.AuthType.LoginSession, resultCallback, errorCallback);
    }

    public static void PostChallengeMatchResult(PostChallengeMatchResultRequest request, Action<PostChallengeMatchResultResult> resultCallback, Action<string> errorCallback)
    {
        AlmeliaAPI.MakeApiCall("PostChallengeMatchResult", request, AlmeliaAPI.AuthType.LoginSession, resultCallback, errorCallback);
    }

    public static void PostLeaderboardScore(PostLeaderboardScoreRequest request, Action<PostLeaderboardScoreResult> resultCallback, Action<string> errorCallback)
    {
        AlmeliaAPI.MakeApiCall("PostLeaderboardScore", request, AlmeliaAPI.AuthType.LoginSession, resultCallback, errorCallback);
    }
    #endregion

    #region STORE
    public static void PurchaseCurrencyBundle_Google(PurchaseCurrencyBundle_GoogleRequest request, Action<PurchaseCurrencyBundleResult> resultCallback, Action<string> errorCallback)
    {
        AlmeliaAPI.MakeApiCall("PurchaseCurrencyBundle_Google", request, AlmeliaAPI.AuthType.LoginSession, resultCallback, errorCallback);
    }

    public static void PurchaseCurrencyBundle_iOS(PurchaseCurrencyBundle_iOSRequest request, Action<PurchaseCurrencyBundleResult> resultCallback, Action<string> errorCallback)
    {
        AlmeliaAPI.MakeApiCall("PurchaseCurrencyBundle_iOS", request, AlmeliaAPI.AuthType.LoginSession, resultCallback, errorCallback);
    }

    public static void GetStoreStatus(GetStoreStatusRequest request, Action<GetStoreStatusResult> resultCallback, Action<string> errorCallback)
    {
        AlmeliaAPI.MakeApiCall("GetStoreStatus", request, AlmeliaAPI.AuthType.LoginSession, resultCallback, errorCallback);
    }

    public static void UpdateStoreStatus(UpdateStoreStatusRequest request, Action<UpdateStoreStatusResult> resultCallback, Action<string> errorCallback)
    {
        AlmeliaAPI.MakeApiCall("UpdateStoreStatus", request, AlmeliaAPI.AuthType.LoginSession, resultCallback, errorCallback);
    }
    #endregion

    #region CLANS
    public static void UpsertClan(UpsertClanRequest request, Action<UpsertClanResult> resultCallback, Action<string> errorCallback)
    {
        AlmeliaAPI.MakeApiCall("UpsertClan", request, AlmeliaAPI.AuthType.LoginSession, resultCallback, errorCallback);
    }

    /// <summary>
    /// While listeners are registered, the clan news are fetched every few seconds and each item
    /// that is new since the first fetch is handed to every listener.
    /// </summary>
    public static void RegisterClanNewsListener(Action<NewsItem> listener)
    {
        if (!clanNewsListeners.Contains(listener))
        {
            clanNewsListeners.Add(listener);
        }
        if (clanNewsPollHost == null)
        {
            AlmeliaAPI.CreateInstance();
            clanNewsPollHost = AlmeliaAPI.Instance;
            clanNewsPollHost.StartCoroutine(PollClanNews());
        }
    }

    public static void UnRegisterClanNewsListener(Action<NewsItem> listener)
    {
        clanNewsListeners.Remove(listener);
    }

    private static IEnumerator PollClanNews()
    {
        bool first = true;
        while (clanNewsListeners.Count > 0)
        {
            bool done = false;
            CallCloudCode(new CloudCodeRequest() { scriptName = CLAN_NEWS_SCRIPT },
                (result) =>
                {
                    List<object> news = NewClanNews(result);
                    if (!first)
                    {
                        foreach (object entry in news)
                        {
                            NewsItem item = GameSparksDeserializationHelper.GetNewsItemFromObject(entry);
                            foreach (Action<NewsItem> listener in clanNewsListeners.ToArray())
                            {
                                listener(item);
                            }
                        }
                    }
                    first = false;
                    done = true;
                },
                (error, code) => done = true);
            while (!done)
            {
                yield return null;
            }
            yield return new WaitForSecondsRealtime(CLAN_NEWS_POLL_SECONDS);
        }
        clanNewsPollHost = null;
    }

    /// <summary>
    /// Marks the entries of a clan news answer as seen and returns those that no answer held before.
    /// </summary>
    private static List<object> NewClanNews(CloudCodeResult result)
    {
        List<object> fresh = new List<object>();
        List<object> news = result.result.GetValueOrNull("news") as List<object>;
        if (news != null)
        {
            foreach (object entry in news)
            {
                if (seenClanNews.Add(MiniJSON.Json.Serialize(entry)))
                {
                    fresh.Add(entry);
                }
            }
        }
        return fresh;
    }
    #endregion

    #region OTHER
    public static void PostHeartbeat(PostHeartbeatRequest request, Action resultCallback, Action<string> errorCallback)
    {
        AlmeliaAPI.MakeApiCall<PostHeartbeatResult>("PostHeartbeat", request, AlmeliaAPI.AuthType.LoginSession,
            (result) => resultCallback(), errorCallback);
    }

    /// <summary>
    /// Adds the counters to the player's behaviour record; nothing waits for the answer.
    /// </summary>
    public static void SendPlayerBehaviorData(PlayerBehaviorRequest request)
    {
        AlmeliaAPI.MakeApiCall<PlayerBehaviorResult>("SendPlayerBehaviorData", request, AlmeliaAPI.AuthType.LoginSession, null,
            (error) => Debug.LogWarning("[Almelia] SendPlayerBehaviorData failed: " + error));
    }
    #endregion
}
