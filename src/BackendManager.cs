using Firebase.Messaging;
using GameSparks.Core;
using GooglePlayGames;
using Zaltavik;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Warzone;
using Warzone.Helper;
using Warzone.UI;

public class BackendManager : MonoBehaviour
{

    public static BackendManager Instance;
    private static BackendManager instance;

    #region PUBLIC FIELDS
    public static bool Authenticated { get; set; }
    public static bool ProfileIsReady { get; private set; }
    public static bool IsRunningMaintenance { get; private set; }
    public static bool IsUpdateAvailable { get; private set; }
    public static bool IsOffline { get; private set; }

    /// <summary>
    /// Get and Set login method from player prefs and memory
    /// </summary>
    public static LoginMethodType CurrentLoginMethod
    {
        get
        {
            if (PlayerPrefs.HasKey(KEY_LOGIN_METHOD))
            {
                int iValue = PlayerPrefs.GetInt(KEY_LOGIN_METHOD);
                return (iValue == (int)LoginMethodType.Social) ? LoginMethodType.Social : LoginMethodType.Device;
            }
            else
            {
                return LoginMethodType.None;
            }
        }
        set
        {
            int iValue = (int)value;
            Debug.LogFormat("[SSLog] Set CurrentLoginMethod:{0}", iValue);
            PlayerPrefs.SetInt(KEY_LOGIN_METHOD, iValue);
            Debug.Log("[SSLog] ISSocial to " + iValue);
            PlayerPrefs.Save();
        }
    }

    private static string pushID { get; set; }

    /// <summary>
    /// Challenge Manager.
    /// Manage Current Event, Special Event, and Free Event.
    /// </summary>
    public ChallengeManager MyChallengeManager
    {
        get { return challengeManager; }
    }
    #endregion

    [SerializeField]
    bool useGCM = false;
    [SerializeField]
    string googleAppID;
    [SerializeField]
    private GameSparksSettings presentationSetting;
    [SerializeField]
    private GameSparksSettings trailerSetting;
    [SerializeField]
    private GameSparksSettings internalSetting;
    [SerializeField]
    private GameSparksSettings liveSetting;

    public static event Action OnPlayerProfileLoaded = () => { };

    public static event Action<string, string, int> OnClanCreated = (string clanID, string clanName, int clanIcon) => { };
    public static event Action<string> OnClanJoined = (string clanID) => { };
    public static event Action<string> OnClanLeft = (string clanID) => { };

    public static event Action<string, int, int> OnCollectCardUpgrade = (string cardID, int xpGained, int newCardLevel) => { };

    private static BackendErrorCode lastErrorCode = BackendErrorCode.S_OK;
    private ChallengeManager challengeManager = new ChallengeManager();
    private int[] instUpgrTimeBorders = new int[] { 0, 30, 3600, 86400, 604800 };
    private int[] instUpgrCredBorders = new int[] { 0, 1, 80, 1000, 5000 };

    //Client Controller
    private const string KEY_LOGIN_METHOD = "IsSocial";
    private const string ERROR_MSG_CODE = "ERROR_MSG";

    private void Awake()
    {
        this.HandleServerSelection();
        BackendManager.Instance = this;

        // register for ddna events
        BackendManager.OnClanCreated += AlmeliaDDNAManager.OnClanCreated;
        BackendManager.OnClanJoined += AlmeliaDDNAManager.OnClanJoined;
        BackendManager.OnClanLeft += AlmeliaDDNAManager.OnClanLeft;
    }

    private void Start()
    {
        if (instance == null) 
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            BackendManager.Instance = instance;
            Destroy(gameObject);
        }

        GlobalAppData.instance.OnDataReady += this.HandleDataReady;
        BackendManager.OnCollectCardUpgrade += AlmeliaDDNAManager.OnCollectCardUpgrade;
    }

    private void OnDestroy() 
    {
        // unregister from ddna events
        BackendManager.OnClanCreated -= AlmeliaDDNAManager.OnClanCreated;
        BackendManager.OnClanJoined -= AlmeliaDDNAManager.OnClanJoined;
        BackendManager.OnClanLeft -= AlmeliaDDNAManager.OnClanLeft;
        BackendManager.OnCollectCardUpgrade -= AlmeliaDDNAManager.OnCollectCardUpgrade;

        instance = null;
    }

    private void HandleServerSelection()
    {
        ServerType serverType = ServerType.Live;

        String thisPlatform = "Android";
        if (Application.platform == RuntimePlatform.WindowsPlayer )
        {
            thisPlatform = "Windows";
        }

        versionConfig configData = GlobalAppData.instance.versionConfig.Find((x) => x.platform == thisPlatform && GameVersion.CompareTo(x.version) == 0);
        if ( configData != null)
        {
            serverType = (ServerType)configData.server;
        }

        switch (serverType)
        {
            case ServerType.Review:
                GameSparksSettings.SetInstance(presentationSetting);
                break;
            case ServerType.Trailer:
                GameSparksSettings.SetInstance(trailerSetting);
                break;
            default:
                GameSparksSettings.SetInstance(liveSetting);
                break;
        }
        GameSparksSettings.PreviewBuild = false;
    }

    private void HandleDataReady()
    {
    }

    #region API METHOD
    public void StartLogin(Action<bool> callback)
    {
        this.InitializeAPI();

        switch (Application.platform)
        {
            //Use Unity Editor to login, and run Game
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.LinuxPlayer: case RuntimePlatform.OSXPlayer:
                this.DeviceLogin((result) =>
                {
                    if (result != null && result.success == true)
                    {
                        this.OnLoginSuccess(callback);
                    }
                    else
                    {
                        this.OnLoginFailed(callback);
                    }
                }
                );
                break;
            //Use any android device to login, and run Game
            case RuntimePlatform.Android:
                //Try Social Login
                GoogleLoginManager.GoogleLogin(false, true, (result) =>
                {
                    if (result != null && result.errorType == LoginErrorType.E_Success)
                    {
                        this.OnLoginSuccess(callback);
                    }
                    else
                    {
                        //Check Login Method
                        //If previous login method was Social
                        if (CurrentLoginMethod == LoginMethodType.Social)
                        {
                            Debug.Log("[SSLog] Because this account is a social account, you always need social login .");
                            this.OnLoginFailed(callback);
                        }
                        else
                        {
                            Debug.Log("[SSLog] Device Login instead of Google Login.");
                            this.DeviceLogin((deviceLoginResult) =>
                            {
                                if (deviceLoginResult != null && deviceLoginResult.success == true)
                                {
                                    this.OnLoginSuccess(callback);
                                }
                                else
                                {
                                    this.OnLoginFailed(callback);
                                }
                            });
                        }
                    }
                });
                break;

            //Use any iOS device to login, and run Game
            case RuntimePlatform.IPhonePlayer:
                //Try Social Login
                AlmeliaGameCenterLoginManager.Login(false, true, (result) =>
                {
                    if (result != null && result.success == true)
                    {
                        this.OnLoginSuccess(callback);
                    }
                    else
                    {
                        //Check Login Method
                        //If previous login method was Social
                        if (CurrentLoginMethod == LoginMethodType.Social)
                        {
                            Debug.Log("[SSLog] Because this account is a social account, you always need social login .");
                            this.OnLoginFailed(callback);
                        }
                        else
                        {
                            Debug.Log("[SSLog] Device Login instead of GameCenter Login.");
                            this.DeviceLogin((deviceLoginResult) =>
                            {
                                if (deviceLoginResult != null && deviceLoginResult.success == true)
                                {
                                    this.OnLoginSuccess(callback);
                                }
                                else
                                {
                                    this.OnLoginFailed(callback);
                                }
                            });
                        }
                    }
                });
                break;
        }
    }

    public static BackendErrorCode GetLastError()
    {
        return lastErrorCode;
    }

    public bool IsAvailable()
    {
        return BackendAPIWrapper.IsAvailable();
    }

    #endregion

    #region Push Notification
    private void RegisterPushID()
    {
        if (!String.IsNullOrEmpty(BackendManager.pushID))
        {
            string platform = "Android";
            var param = new Dictionary<string, string>() { { "platform", platform },
                                                           { "pushID", BackendManager.pushID } };
            this.CallCloudCode("CC_RegisterPushID", param, (response) =>
            {
                Debug.LogFormat("[SSLog] CC_RegisterPushID:{0}", response.rawResult);
            });
        }
    }

    // Initialize the Google Messaging system once the Firebase app is created
    private void InitializeGoogleCloudMessaging() 
    {
        if (useGCM)
        {
            GCM.Initialize();

            GCM.SetErrorCallback((errorId) =>
            {
                Debug.Log("[SSLog] Error!!! " + errorId);
            });
            GCM.SetMessageCallback((table) =>
            {
                Debug.Log("[SSLog] Message!!! " + MiniJSON.Json.Serialize(table));
            });
            GCM.SetRegisteredCallback((registrationId) =>
            {
                pushID = registrationId;
                Debug.Log("[SSLog] Registered!!! " + registrationId);
            });

            GCM.SetUnregisteredCallback((registrationId) =>
            {
                Debug.Log("[SSLog] Unregistered!!! " + registrationId);
            });

            GCM.SetDeleteMessagesCallback((total) =>
            {
                Debug.Log("[SSLog] DeleteMessages!!! " + total);
            });

            var projectIds = new string[] { googleAppID };
            GCM.Register(projectIds);
        }
        else
        {
            // Set a message received handler to handle incoming messages
            FirebaseMessaging.TokenReceived += OnTokenReceived;
            FirebaseMessaging.MessageReceived += OnMessageReceived;

            Debug.Log("Initialized FireBase Messaging");
        }
    }

    /// <summary>
    /// FireBase GCM test
    /// Use and Get Token
    /// </summary>
    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        Debug.Log("[SSLog] Received Registration Token: " + token.Token);
        pushID = token.Token;
    }

    /// <summary>
    /// FireBase GCM test
    /// Use and Get Message
    /// </summary>
    public void OnMessageReceived(object sender, MessageReceivedEventArgs e )
    {
        if (e != null)
        {
            string msg = "[SSLog] Received a new message: ";
            if (e.Message != null)
            {
                if (e.Message.Data != null)
                {
                    msg += " Data : " + JsonWrapper.SerializeObject(e.Message.Data);
                }
                if (e.Message.RawData != null)
                {
                    msg += " rawData : " + e.Message.RawData;
                }
                if (e.Message.Notification != null)
                {
                    msg += " title : " + e.Message.Notification.Title;
                }
            }

            Debug.Log(msg);
        }
    }
    #endregion

    /// <summary>
    /// Evaluate Service Status data which gotten from the backend
    /// Set Flags depending on service status
    /// </summary>
    /// <param name="status">Status.</param>
    private void EvaluateServiceStatus(ServiceStatus status)
    {
        if (status == null)
        {
            IsRunningMaintenance = false;
        }
        else
        {
            string clientVersion = status.version;
#if UNITY_ANDROID
            clientVersion = string.IsNullOrEmpty(status.AndroidVersion) ? status.version : status.AndroidVersion;
#endif
            if (status.version != null && GameVersion.CompareTo(clientVersion) < 0)
            {
                if (status.active == true)
                {
                    IsUpdateAvailable = true;
                }
                else
                {
                    IsRunningMaintenance = true;
                }
            }
        }

    }

    private void OnLoginSuccess(Action<bool> callback)
    {
        Authenticated = true;
        this.RegisterPushID();
        //Check Service Status
        this.CheckServiceStatus((status) =>
        {
            this.EvaluateServiceStatus(status);

            //Prepare connection to backend
            this.GetUserData((success, profile) =>
            {
                if (success == true)
                {
                    GlobalAppData.instance.playerProfile = profile;

                    var playerID = profile.userID.Substring(profile.userID.Length - 8);
                    PlayerPrefs.SetString("playerID", playerID);

                    BackendManager.OnPlayerProfileLoaded();
                    ProfileIsReady = true;

                    this.StartCoroutine(this.RunServiceChecker(30f));
                    callback(true);
                }
                else
                {
                    //Error handling
                    lastErrorCode = BackendErrorCode.E_LoginFailed;
                    ProfileIsReady = true;

                    callback(false);
                }

            });
        });  
    }

    private void OnLoginFailed(Action<bool> callback)
    {
        lastErrorCode = BackendErrorCode.E_LoginFailed;
        ProfileIsReady = true;
        callback(false);
    }

    private void InitializeAPI()
    {
        BackendAPIWrapper.Initialize();
        this.InitializeGoogleCloudMessaging();
    }

    #region LOGIN
    private void DeviceLogin(Action<LoginResult> callback)
    {
        var loginRequest = new LoginWithCustomIDRequest();
        BackendAPIWrapper.LoginWithCustomID(loginRequest, (result) =>
        {
            if (result != null && result.success == true)
            {
                LogUtil.Info(result);
            }
            else
            {
                Debug.LogErrorFormat("[SSLog] Device Login failed.{0}", result != null ? result.errorType.ToString() : string.Empty);
            }
            callback(result);
        });
    }
    #endregion
    void GetAccessToken()
    {
        String accesstoken = PlayGamesPlatform.Instance.GetAccessToken();
        if (!String.IsNullOrEmpty(accesstoken))
        {
            Debug.Log("[SSLog] accessToken is " + accesstoken);
        }
        else
        {
            Debug.Log("[SSLog] can't get the access token.");
        }
    }

    public void GetUserData( Action<bool, ProfileData> callback)
    {
        Zaltavik.GetUserDataRequest request = new Zaltavik.GetUserDataRequest();
        
        BackendAPIWrapper.GetUserData(request, 
            (result) =>
            {
                bool success = false;
                if (result.userData != null)
                {
                    success = true;
                    GlobalAppData.instance.DownloadServerTime();
                }

                callback(success, result.userData);
            });
    }

    public void UpdateUserData( ProfileData userData, Action<bool> callback)
    {
        Debug.Log("UPDATE USER WITH ARENA LEVEL: " + userData.arenaLevel);
        Dictionary<string, object> dictData = GameDataLoader.ObjectToDictionary(userData);
        UpdateUserDataRequest request = new UpdateUserDataRequest() { userData = dictData };

        BackendAPIWrapper.UpdateUserData(request,
            (result) => {
                    Debug.Log(result);
                    callback(true);
                },
            (error) => {
                    LogUtil.Error(error);
                    callback(false);
                });
    }

    public void GetCurrencies( Action<bool, CurrencyData> callback)
    {
        this.CallCloudCode("CC_GetCurrencies", null, (result) =>
        {
            try
            {
                CurrencyData data = null;
                bool success = false;
                if (result != null && result.result != null)
                {
                    GSData gsdata = result.result.GetValueOrNull("currencies") as GSData;
                    if (gsdata != null)
                    {
                        data = GameDataLoader.DictionaryToObject<CurrencyData>(gsdata.BaseData);
                        success = true;
                    }
                }

                callback(success, data);
            }
            catch( Exception ex)
            {
                Debug.LogException(ex);
                callback(false, null);
            }
        });
    }

    public void SocialDisconnect(SocialServiceType socialType , Action<bool> resultCallback)
    {
        BackendAPIWrapper.SocialDisconnect(socialType, (success) =>
        {
            Debug.LogFormat("[SSLog] BackendManager.SocialDisconnect:{0}", success);
            if (success == true)
            {
                if( socialType == SocialServiceType.GooglePlay || socialType == SocialServiceType.GameCenter)
                {
                    GlobalAppData.instance.playerProfile.isSocialAccount = false;
                    Debug.Log("[SSLog] Set IsSocial false");
                }
            }
            resultCallback(success);
        });
    }

    public void AddCurrency(CurrencyType eType, int amount, Action<bool, CurrencyType, int> callback)
    {
        string strCurrencyType = "sc";        
        switch (eType)
        {
            case CurrencyType.SoftCurrency: // sc
                strCurrencyType = "sc";
                break;
            case CurrencyType.HardCurrency: // hc
                strCurrencyType = "hc";
                break;
            case CurrencyType.XP: // xp
                strCurrencyType = "xp";
                break;
            case CurrencyType.Medals: // medals
                strCurrencyType = "medals";
                break;
        }

        var param = new Dictionary<string, string>() { { "currencyType", strCurrencyType },
                                                       { "amount", amount.ToString() } };


        this.CallCloudCode("CC_UpdateCurrency", param, (result) =>
        {
            callback(true, eType, amount);
        }, (error, errorCode) =>
        {
            callback(false, CurrencyType.Nothing, 0);
        });
    }

    #region SERVICE STATUS
    /// <summary>
    /// Checks the service status. Gets Service Status from backend and hands it to callback function
    /// Callback is called in any case
    /// </summary>
    private void CheckServiceStatus(Action<ServiceStatus> callback)
    {
        this.CallCloudCode("CC_GetServiceStatus", null, (result) =>
        {
            ServiceStatus status = null;
            if (result != null)
            {
                //Deserialize CloudCodeResult in to Service Status
                status = JsonWrapper.DeserializeObject<ServiceStatus>(result.rawResult);
            }
            callback(status);
        },
        (error, errorCode) =>
        {
            callback(null);
        });
    }

    /// <summary>
    /// Continuously check back end status
    /// if maintenance is running or an update is available -> open the matching popup
    /// Update FLags
    /// </summary>
    /// <returns>The service checker.</returns>
    /// <param name="delaySec">Delay sec.</param>
    private IEnumerator RunServiceChecker(float delaySec)
    {
        yield return new WaitForSeconds(delaySec);

        while (true)
        {
            if (UIManager.instance)
            {
                this.CheckServiceStatus((status) =>
                {
                    this.EvaluateServiceStatus(status);

                    if (IsRunningMaintenance)
                    {
                        AlmeliaUtility.OpenMaintenancePopup();
                    }
                    else if (IsUpdateAvailable)
                    {
                        AlmeliaUtility.OpenUpdatePopup();
                    }
                });
            }

            yield return new WaitForSeconds(30f);
        }
    }

    #endregion

    #region CLOUD CODES

    /// <summary>
    /// Calls a specific CloudCode on the backend by required cloud code name
    /// Also allows to pass key-value parameters to the cloud code.
    /// executing Callback function will be called when successful
    /// executing errorCallback function will be called when any error happened
    /// </summary>
    public void CallCloudCode(string scriptName, Dictionary<string, string> param, Action<CloudCodeResult> callback, Action<string, BackendErrorCode> errorCallback = null)
    {
        var request = new CloudCodeRequest()  { scriptName = scriptName,
                                                                        param = param };

        BackendAPIWrapper.CallCloudCode(request, callback, errorCallback);
    }

    /// <summary>
    /// Collects the lucky box.
    /// Send Mode Type, How many clicked randome lucky box gauge, Arena level and callback to the CC
    /// In Callback function, Pass CollectLuckyBoxResultData to InboxManager
    /// </summary>
    public void CollectLuckyBox(MatchType eMatchType, int lbGauge, int arenaLevel, Action<CollectLuckyBoxResultData> callback)
    {
        BackendAPIWrapper.CollectLuckyBox(new CollectLuckyBoxRequest()
        {
            eMatchType = eMatchType,
            lbGauge = lbGauge,
            arenaLevel = arenaLevel
        },
        (result) =>
        {
            callback(result.resultData);
        },
        (error) =>
        {
            LogUtil.Error(error);
            callback(null);
        });
    }

    /// <summary>
    /// Opens the lucky box.
    /// Callback : Pass OpenLuckyBoxResultData to InboxManager
    /// </summary>
    public void OpenLuckyBox(LuckyBox.SlotType slotType, string idBox, int costSC, int costHC, Action<OpenLuckyBoxResultData> callback, int unlockedLBSlot = -1)
    {
        BackendAPIWrapper.OpenLuckyBox(new OpenLuckyBoxRequest()
        {
            slotType = slotType,
            idBox = idBox,
            costSC = costSC,
            costHC = costHC,
            localDateTime = JavaScriptDateConverter.Convert(GlobalAppData.instance.GetCorrectedLocalTime()),
            openedLBSlot = unlockedLBSlot
        },
        (result) =>
        {
            callback(result.resultData);
        },
        (error) =>
        {
            LogUtil.Error(error);
            callback(null);
        });
    }

    /// <summary>
    /// Gets the lucky box status.
    /// Callback function: Pass LuckyBoxStatus to InboxManager
    /// </summary>
    public void GetLuckyBoxStatus(Action<LuckyBox.LuckyBoxStatus> callback)
    {
        BackendAPIWrapper.GetLuckyBoxStatus(new GetLuckyBoxStatusRequest()
        {
            localDateTime = JavaScriptDateConverter.Convert(GlobalAppData.instance.GetCorrectedLocalTime())
        },
        (result) =>
        {
            callback(result.resultData);
        },
        (error) =>
        {
            LogUtil.Error(error);
            callback(null);
        });
    }

    /// <summary>
    /// Posts the match result to backend. Server calculate match results
    /// </summary>
    /// <param name="matchResult">e.g., Win, Lose, Draw</param>
    /// <param name="enemyTrophies">Enemy Trophies</param>
    /// <param name="destroyedTowers">Destroyed towers</param>
    /// <param name="eType">Match Type, e.g., Arena Match, Daily challenge...</param>
    /// <param name="callback">When its done, Call this function</param>
    public void PostMatchResult(MatchResultType matchResult, int enemyTrophies, int destroyedTowers, MatchType eType, String npcId, Action<PostMatchResultResult> callback)
    {
        BackendAPIWrapper.PostMatchResult(new PostMatchResultRequest()
        {
            win = (int)matchResult,
            enemyTrophies = enemyTrophies,
            destroyedTowers = destroyedTowers,
            matchType = (int)eType,
            npcId = npcId,
            localDateTime = JavaScriptDateConverter.Convert(GlobalAppData.instance.GetCorrectedLocalTime())
        },
            (result) =>
            {
                callback(result);
            },
            (error) =>
            {
                LogUtil.Error(error);
                callback(null);
            });
    }

    public void PostChallengeMatchResult(MatchResultType matchResult, String challengeInstanceID, Action<PostChallengeMatchResultResult> callback)
    {
        BackendAPIWrapper.PostChallengeMatchResult(new PostChallengeMatchResultRequest()
        {
            win = (int)matchResult,
            challengeInstanceID = challengeInstanceID
        },
            (result) =>
            {
                callback(result);
            },
            (error) =>
            {
                Debug.LogError(error);
                callback(null);
            });
    }

    /// <summary>
    /// Posts the leaderboard score to GameSparks.
    /// </summary>
    public void PostLeaderboardScore(int trophies, Action callback)
    {
        BackendAPIWrapper.PostLeaderboardScore(new PostLeaderboardScoreRequest()
        {
            trophies = trophies
        },
            (result) =>
            {
                callback();
            },
            (error) =>
            {
                LogUtil.Error(error);
                callback();
            });
    }

    private void CreateLadderPrizeInfo(LadderInfo ladderInfo)
    {
        ladderInfo.name = StringUtility.GetLocalizedString("leaderboard_header");
        ladderInfo.prizes = new List<LadderPrizeInfo>();

        //Set Rewards Local
        SeasonConfig config = GlobalAppData.instance.seasonConfig[0];
        Dictionary<string, rewardData> referenceDict = GlobalAppData.instance.rewardDictionary;

        if (config != null)
        {
            string szRewards = config.rewards;
            string[] REWARD_STRING_SPLIT = { "|" };
            string[] szRewardsList = szRewards.Split(REWARD_STRING_SPLIT, StringSplitOptions.None);
            int validRewardCount = 0;
            int maxPosValue = 0;
            foreach (string reward in szRewardsList)
            {
                if (validRewardCount >= 3)
                {
                    break;
                }

                LadderPrizeInfo prize = new LadderPrizeInfo();
                string[] REWARD_SPLIT = { ":" };
                string[] rewardInfo = reward.Split(REWARD_SPLIT, StringSplitOptions.None);
                int rewardNum = System.Convert.ToInt32(rewardInfo[0]);
                string rewardId = rewardInfo[1];

                rewardData targetData = referenceDict.GetValueOrNull(rewardId);

                if (targetData != null)
                {
                    prize.maxPos = maxPosValue;
                    prize.minPos = rewardNum - 1;
                    maxPosValue = rewardNum;
                    switch (targetData.type)
                    {
                        case "sc":
                            prize.itemID = "coins_card";
                            break;
                    }
                    prize.amount = targetData.amount;
                    ladderInfo.prizes.Add(prize);
                }
                else
                {
                    UnityEngine.Debug.LogErrorFormat("[SSLog] reward config error. - {0}", rewardId);
                }
                validRewardCount++;
            }
        }
    }

    /// <summary>
    /// Gets the season info from backend
    /// Callback may return NULL if error
    /// </summary>
    public void GetSeasonInfo(Action<SeasonInfo> callback)
    {
        this.CallCloudCode("CC_GetSeasonInfo", null, (result) =>
        {
            if (result != null )
            {
                SeasonInfo sInfo = JsonWrapper.DeserializeObject<SeasonInfo>(result.rawResult);
                callback(sInfo);
            }
        },
        (error, errorCode) =>
        {
            callback(null);
        });
    }

    /// <summary>
    /// Get Trophy Leaderboard From Gamesparks and converts it to a local object, then call Callback function.
    /// </summary>
    /// <param name="sInfo">Season Info</param>
    /// <param name="isSocial">if its facebook leaderboard, Ture</param>
    /// <param name="callback">Callback function which handle leaderboard</param>
    private void GetTrophiesLeaderboard(SeasonInfo sInfo, bool isSocial, Action<GetLeaderboardResult> callback)
    {
        //Parameter IsFacebook
        var param = new Dictionary<string,string>();
        int bFaceBook = isSocial ? 1 : 0;
        param.Add("isSocial", bFaceBook.ToString());
        
        this.CallCloudCode("CC_GetTrophiesLeaderboard", param, (result) =>
        {
            GetLeaderboardResult leaderboardResult = null;
            if (result != null &&
                result.result != null &&
                result.result.ContainsKey("leaderboard"))
            {
                List<System.Object> list = result.result["leaderboard"] as List<System.Object>;
                leaderboardResult = new GetLeaderboardResult();
                leaderboardResult.ladder = new LadderInfo();
                leaderboardResult.ladder.leaderboard = new List<LadderEntry>();

                foreach (var entry in list)
                {
                    if (entry != null)
                    {
                        IDictionary<string, object> instance = entry as IDictionary<string, object>;
                        LadderEntry ladderEntry = new LadderEntry();
                        try
                        {
                            ladderEntry.username = instance.GetValueOrNull("UserName") as string;
                            ladderEntry.position = System.Convert.ToInt32(instance.GetValueOrNull("Rank"));
                            ladderEntry.trophies = System.Convert.ToInt32(instance.GetValueOrNull("trophies"));
                            ladderEntry.xp = System.Convert.ToInt32(instance.GetValueOrNull("xp"));
                            ladderEntry.playerId = instance.GetValueOrNull("playerId") as string;
                        }
                        catch (Exception e)
                        {
                            Debug.LogErrorFormat("[SSLog] Convert error: " + e.Message);
                            ladderEntry = null;
                        }

                        leaderboardResult.ladder.leaderboard.Add(ladderEntry);
                    }
                }

                leaderboardResult.ladder.bEnded = (sInfo.isRunning == false);
                leaderboardResult.ladder.endTime = System.DateTime.Parse(sInfo.nextTriggeringTime);
            }

            callback(leaderboardResult);
        },
        (error, errorCode) =>
        {
            callback(null);
        });
    }

    /// <summary>
    /// Get Leaderboard.
    /// Parameter is Facebook or Player
    /// </summary>
    public void GetLeaderboard(bool isSocial, Action<LadderInfo> callback)
    {
        this.GetSeasonInfo((sInfo) =>
        {
            if (sInfo != null)
            {
                this.GetTrophiesLeaderboard(sInfo, isSocial, (leaderboardResult) =>
                {
                    if (leaderboardResult != null)
                    {
                        if (isSocial == true)
                        {
                            CreateLadderPrizeInfo (leaderboardResult.ladder);
                            callback(leaderboardResult.ladder);
                        }
                        else
                        {
                            CreateLadderPrizeInfo (leaderboardResult.ladder);
                            callback(leaderboardResult.ladder);
                        }
                    }
                    else
                    {
                        callback(null);
                    }
                });
            }
            else
            {
                callback(null);
            }
        });
    }

    /// <summary>
    /// NPC merge to player ladder
    /// </summary>
    /// <param name="npcList"></param>
    /// <param name="leaderboard"></param>
    private void MergeNPCsIntoPlayerLadder(List<NPCDefinition> npcList, List<LadderEntry> leaderboard)
    {
        if (leaderboard == null)
        {
            //cant merge into null leaderboard
            return;
        }

        foreach (NPCDefinition npc in npcList)
        {
            multiplayerBotData boT = GlobalAppData.instance.allBotDataDictionary[npc.NPCId];
            LadderEntry entry = new LadderEntry
            {
                trophies = npc.Trophies,
                bIsPlayer = false,
                username = boT.enemyName,
                xp = GlobalAppData.instance.GetXPForLevel(boT.enemyLevel)
            };
            leaderboard.Add(entry);
        }

        leaderboard.Sort((x, y) => y.trophies - x.trophies);

        for (int i = 0; i < leaderboard.Count; i++)
        {
            leaderboard[i].position = i + 1;
        }
    }

    #endregion

    #region IAP

    public void PurchaseCurrencyBundle_Google(string bundleID, string iapData, string iapSignature, Action<bool, string, long> callback)
    {
        var request = new PurchaseCurrencyBundle_GoogleRequest()
        {
            bundleID = bundleID,
            iapData = iapData,
            iapSignature = iapSignature
        };
        BackendAPIWrapper.PurchaseCurrencyBundle_Google(request,
            (result) =>
            {
                callback(true, result.transactionID, result.currencyConsumed);
            },
            (error) =>
            {
                callback(false, null, 0);
            });
    }

    public void PurchaseCurrencyBundle_iOS(string bundleID, string receipt, Action<bool, string, long> callback)
    {
        var request = new PurchaseCurrencyBundle_iOSRequest()
        {
            bundleID = bundleID,
            receipt = receipt
        };
        BackendAPIWrapper.PurchaseCurrencyBundle_iOS(request,
        (result) =>
        {
            callback(true, result.transactionID, result.currencyConsumed);
        },
        (error) =>
        {
            callback(false, null, 0);
        });
    }

    #endregion

    #region STORE

    public void GetStoreStatus(Action<bool, StoreStatus> callback)
    {
        DateTime dt = GlobalAppData.instance.GetCorrectedLocalTime();

        GetStoreStatusRequest request = new GetStoreStatusRequest()
        {
            localDate = dt.ToString()
        };

        BackendAPIWrapper.GetStoreStatus(request,
            (result) =>
            {
                callback(true, result.storeStatus);
            },
            (error) =>
            {
                //Error handling
                callback(false, null);
            });
    }

    public void UpdateStoreStatus(string cardID, int amount, Action<bool, StoreStatus> callback)
    {
        DateTime dt = GlobalAppData.instance.GetCorrectedLocalTime();

        UpdateStoreStatusRequest request = new UpdateStoreStatusRequest()
        {
            localDate = dt.ToString(),
            cardID = cardID,
            amount = amount
        };

        BackendAPIWrapper.UpdateStoreStatus(request,
            (result) =>
            {
                callback(true, result.storeStatus);
            },
            (error) =>
            {
                //Error handling
                callback(false, null);
            });
    }


    #endregion

    #region CLAN 

    /// <summary>
    /// Creates the clan.
    /// Request for creates new clan, With Clan data which includes emblem information, description, etc and safely callback
    /// Server dismiss any requests in Reject Account List.
    /// </summary>
    /// <param name="data">Data. ClanData includes all clan information</param>
    /// <param name="callback">Callback. </param>
    public void CreateClan(ClanData data, Action<bool> callback)
    {
        UpsertClanRequest request = new UpsertClanRequest()
        {
            clanName = data.clanName,
            clanDesc = data.clanDescription,
            emblemID = data.emblemID,
            minimumTrophies = data.minTrophies,
            isPrivate = data.isPrivate,
            commandType = "cr"
        };
            
        BackendAPIWrapper.UpsertClan(request,
            (result) =>
            {
                if (result != null)
                {
                    GlobalAppData.instance.playerProfile.clanID = result.clanID;

                    BackendManager.OnClanCreated(result.clanID, data.clanName, data.emblemID);
                }
                callback(true);
            },
            (error) =>
            {
                //Error handling
                callback(false);
            });
    }

    public void EditClanInfo(ClanData data, Action<bool> callback)
    {
        UpsertClanRequest request = new UpsertClanRequest()
        {
            clanName = data.clanName,
            clanDesc = data.clanDescription,
            emblemID = data.emblemID,
            minimumTrophies = data.minTrophies,
            isPrivate = data.isPrivate,
            commandType = "ed"
        };

        BackendAPIWrapper.UpsertClan(request,
            (result) =>
            {
                if (result != null)
                {
                    // no need to change anything for an edit (success response has no data now)
                }
                callback(true);
            },
            (error) =>
            {
                //Error handling
                callback(false);
            });
    }

    public void JoinClan(string clanID, Action<bool> callback)
    {
        var param = new Dictionary<string, string>();
        param["clanID"] = clanID;

        this.CallCloudCode("CC_JoinClan", param, (result) =>
        {
            GlobalAppData.instance.playerProfile.clanID = clanID;
            AchievementDataCollectorHandler.Instance.UpdateProfileSpecificDataForAchievements(true);
            AchievementDataCollectorHandler.Instance.UpdateBackendWithCollectedData();

            GlobalAppData.instance.bClanStatusChanged = true;
            callback(true);
            BackendManager.OnClanJoined(clanID);
        },
        (error, errorCode) =>
        {
            callback(false);
        });
    }


    /// <summary>
    /// Gets the my clan information.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void GetMyClanInfo(Action<ClanData> callback)
    {
        var param = new Dictionary<string, string>();
        param["clanID"] = string.Empty;

        //CloudCode Controller uses myself clanID, when I send null
        //If I contains clanID into param, CC_GetClanMemberInfo is acted
        this.CallCloudCode("CC_GetClanInfo", param, (result) =>
        {
            if (result != null)
            {
                ClanData clanInfo = JsonWrapper.DeserializeObject<ClanData>(result.rawResult);
                callback(clanInfo);
            }
            else
            {
                callback(null);
            }
            
        },
            (error, errorCode) =>
            {
                callback(null);
            });

    }

    /// <summary>
    /// Leave a clan.
    /// </summary>
    /// <param name="callback"></param>
    public void LeaveClan(Action<bool> callback)
    {
        this.CallCloudCode("CC_PreLeaveClan", null, (preResult) =>
        {
            this.CallCloudCode("CC_LeaveClan", null, (result) =>
            {
                String lastJoinedClanId = GlobalAppData.instance.playerProfile.clanID;
                GlobalAppData.instance.playerProfile.clanID = string.Empty;
                GlobalAppData.instance.bClanStatusChanged = true;
                callback(true);
                BackendManager.OnClanLeft(lastJoinedClanId);
            },
            (error, errorCode) =>
            {
                callback(false);
            });
        },
        (error, errorCode) =>
        {
            callback(false);
        });

        
    }

    /// <summary>
    /// Requests a list of clans for the player to join.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void RequestClansToJoin(Action<List<ClanData>> callback)
    {
        this.CallCloudCode("CC_GetClanList", null, (result) =>
           {
               List<ClanData> returnList = new List<ClanData>();
               if (result.result.ContainsKey("clanList"))
               {
                   var list = result.result["clanList"] as List<System.Object>;
                   foreach (var card in list)
                   {
                       var instance = card as Dictionary<string, System.Object>;
                       ClanData clanInfo = GameDataLoader.DictionaryToObject<ClanData>(instance);
                       if (clanInfo != null)
                       {
                           returnList.Add(clanInfo);
                       }
                   }
               }
               callback(returnList);
           },
            (error, errorCode) =>
            {
                callback(null);
            });
    }

    /// <summary>
    /// Requests the clan leaderboard.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void RequestClanLeaderboard(Action<List<LadderEntry>> callback, string clanID)
    {
        var param = new Dictionary<string, string>();
        param["clanID"] = clanID;
        this.CallCloudCode("CC_GetClanMembers", param, (result) =>
        {
            List<LadderEntry> leaderboard = null;
            if ((result != null) && (result.result.ContainsKey("members")))
            {
                leaderboard = new List<LadderEntry>();
                var list = result.result["members"] as List<System.Object>;
                foreach (var member in list)
                {
                    var instance = member as Dictionary<string, System.Object>;
                    LadderEntry clanMember = GameDataLoader.DictionaryToObject<LadderEntry>(instance);
                    if (clanMember != null)
                    {
                        leaderboard.Add(clanMember);
                    }
                }
            }
            callback(leaderboard);
        },
            (error, errorCode) =>
            {
                callback(null);
            });
    }


    /// <summary>
    /// Posts a message to clan.
    /// </summary>
    /// <param name="message">Message.</param>
    /// <param name="callback">Callback.</param>
    public void PostMessageToClan(string message, Action<bool> callback)
    {
        var param = new Dictionary<string, string>();
        if (message.StartsWith("{"))
        { 
            message = " " + message; //TEMP WORKOROUND FOR JSON
        }

        param["msg"] = message;
        param["chatType"] = "0";

        this.CallCloudCode("CC_PostChatMessage", param, (result) =>
        {
            if (result != null)
            {
                callback(true);
            }
        },
            (error, errorCode) =>
            {
                callback(false);
            });
    }

    
    /// <summary>
    /// Requests the global clan leaderboard.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void RequestGlobalClanLeaderboard(Action<bool, List<ClanData>> callback)
    {
        List<ClanData> leaderboard = new List<ClanData>();
        this.CallCloudCode("CC_GetClanLeaderboard", null, (result) =>
        {
            if ((result != null) && (result.result.ContainsKey("leaderboard")))
            {
                var clanList = result.result["leaderboard"] as List<System.Object>;
                var rank = 1;
                foreach (var clan in clanList)
                {
                    var instance = clan as Dictionary<string, System.Object>;
                    ClanData clanData = GameDataLoader.DictionaryToObject<ClanData>(instance);
                    clanData.rank = rank++;
                    leaderboard.Add(clanData);
                }
                callback(true, leaderboard);
            }
            else
            {
                callback(false, null);
            }
        },
            (error, errorCode) =>
            {
                callback(false, null);
            });
    }

    #endregion CLAN

    #region CLAN NEWS
    public void RequestClanNewsItems(Action<List<NewsItem>> callback)
    {
        this.CallCloudCode("CC_GetClanNews", null, (result) =>
        {
            List<NewsItem> allNews = null;
            if (result != null)
            {
                if (result.result.ContainsKey("news"))
                {
                    allNews = new List<NewsItem>();
                    var newsItemsList = result.result["news"] as List<System.Object>;
                    foreach (var newsEntry in newsItemsList)
                    {
                        NewsItem newsItem = GameSparksDeserializationHelper.GetNewsItemFromObject(newsEntry);
                        if (newsItem != null)
                        {
                            allNews.Add(newsItem);
                        }
                    }

                }
                callback(allNews);
            }
        },
            (error, errorCode) =>
            {
                callback(null);
            });
    }

    public void RegisterClanNewsListener(Action<NewsItem> listener)
    {
        BackendAPIWrapper.RegisterClanNewsListener(listener);

    }

    public void UnRegisterClanNewsListener(Action<NewsItem> listener)
    {
        BackendAPIWrapper.UnRegisterClanNewsListener(listener);
    }

    #endregion CLAN NEWS

    #region CLAN GIFTS

    /// <summary>
    /// Sends a clan gift request.
    /// </summary>
    /// <param name="itemID">Item ID.</param>
    /// <param name="callback">Callback.</param>
    public void SendClanGiftRequest(string itemID, Action<bool> callback)
    {
        var param = new Dictionary<string, string>();
        param["itemID"] = itemID;
        this.CallCloudCode("CC_PostClanGiftRequest", param, (result) =>
        {
            callback(true);
        },
        (error, errorCode) =>
        {
            callback(false);
        });
    }

    /// <summary>
    /// Sends a card to clan member.
    /// </summary>
    /// <param name="receiverID">Receiver ID.</param>
    /// <param name="itemID">Item ID.</param>
    /// <param name="callback">Callback.</param>
    public void SendCardToClanMember(string receiverID, string itemID, Action<bool, string> callback)
    {
        var param = new Dictionary<string, string>();
        param["receiverID"] = receiverID;
        param["itemID"] = itemID;
        this.CallCloudCode("CC_SendClanGift", param, (result) =>
        {
            string retValue = null;
            if ((result != null) && (result.result.ContainsKey("rewardString")))
            {
                retValue = result.result["rewardString"] as string;
                Debug.Log("[SSLog] rewardString:" + retValue);
            }

            callback(true, retValue);
        },
        (error, errorCode) =>
        {
            callback(false, null);
        });
    }

    #endregion //CLAN GIFTS

    #region INBOX
    /// <summary>
    /// Gets the inbox status.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void GetInboxStatus(Action<InboxStatus> callback)
    {
        this.CallCloudCode("CC_GetInboxStatus", null, (result) =>
        {
            if (result != null)
            {
                //Deserialize CloudCodeResult in to Inbox Status
                InboxStatus status = JsonWrapper.DeserializeObject<InboxStatus>(result.rawResult);
                callback(status);
            }
            else
            {
                callback(null);
            }
        },
        (error, errorCode) =>
        {
            callback(null);
        });
    }

    /// <summary>
    /// Gets the inbox.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void GetInbox(Action<bool, List<MailEntity>> callback)
    {
        this.CallCloudCode("CC_GetInbox", null, (result) =>
        {
            List<MailEntity> mailList = null;
            if (result != null)
            {
                System.Object mailsValue = result.result.GetValueOrNull("mails");
                if (mailsValue != null)
                {
                    List<System.Object> mails = mailsValue as List<System.Object>;
                    if (mails != null)
                    {
                        mailList = new List<MailEntity>();
                        foreach (var mailEntry in mails)
                        {
                            IDictionary<string, object> mailDict = mailEntry as IDictionary<string, object>;
                            MailEntity mail = GameDataLoader.DictionaryToObject<MailEntity>(mailDict);
                            if (mail != null)
                            {
                                mailList.Add(mail);
                            }
                        }
                    }
                }
            }

            callback(true, mailList);
        },
        (error, errorCode) =>
        {
            callback(false, null);
        });
    }

    /// <summary>
    /// Deletes the inbox item.
    /// </summary>
    /// <param name="mailID">Mail id.</param>
    public void DeleteInboxItem(string mailID)
    {
        var param = new Dictionary<string, string>();
        param.Add("mailID", mailID);

        this.CallCloudCode("CC_DeleteInboxItem", param, (result) =>
        {
            if (result != null)
            {

            }
        });
    }

    /// <summary>
    /// Claims the inbox item.
    /// </summary>
    /// <param name="mailID">Mail id.</param>
    /// <param name="callback">Callback.</param>
    public void ClaimInboxItem(string mailID, Action<RewardType, string> successCallback, Action errorCallback)
    {
        var param = new Dictionary<string, string>();
        param.Add("mailID", mailID);

        this.CallCloudCode("CC_ClaimInboxItem", param, (result) =>
        {
            if (result != null && result.result != null)
            {
                string error = result.result.GetValueOrNull("error") as string;

                if (error != null)
                {
                    Debug.LogErrorFormat("[SSLog] ClaimInboxItem has failed. {0}", error);
                    errorCallback();
                }
                else
                {
                    RewardType retReward = RewardType.SoftCurrency;
                    string retValue = string.Empty;
                    string luckyBoxId = result.result.GetValueOrNull("luckyBoxID") as string;
                    if (!String.IsNullOrEmpty(luckyBoxId))
                    {
                        Debug.LogFormat("[SSLog] ClaimInboxItem - luckyBoxID:{0}", luckyBoxId);
                        retReward = RewardType.LootBox;
                        retValue = luckyBoxId;
                    }

                    successCallback(retReward, retValue);
                }
            }
        },
        (error, errorCode) =>
        {
            errorCallback();
        });
    }
    #endregion INBOX
    //CHALLENGES//////////////////////////////////////////////////////////////////

    /// <summary>
    /// Gets the challenge.
    /// Callback function parameters are the current challenge event and the list of free challenge IDs
    /// </summary>
    /// <param name="callback">Callback Function</param>
    public void GetMyChallenge(Action<CurrentChallengeEvent, List<String>> callback)
    {
        this.CallCloudCode("CC_GetMyChallenges", null, (response) =>
        {
            CurrentChallengeEvent currentChallengeEvent = null;
            List<String> freeChallengesList = new List<string>();

            if (response != null && response.result != null)
            {
                GSData data = response.result.GetValueOrNull("myChallenge") as GSData;
                if (data != null)
                {
                    currentChallengeEvent = GameDataLoader.DictionaryToObject<CurrentChallengeEvent>(data.BaseData);
                }

                List<System.Object> freeData = response.result.GetValueOrNull("freeChallenges") as List<System.Object>;
                if (freeData != null)
                {
                    foreach (var challengeID in freeData)
                    {
                        String challengeIDStr = challengeID as string;
                        freeChallengesList.Add(challengeIDStr);
                    }
                }
            }
            if (freeChallengesList.Count == 0)
            {
                freeChallengesList = null;
            }
            callback(currentChallengeEvent, freeChallengesList);
        });
    }

    /// <summary>
    /// Send "Join Free Challenge" request
    /// Challenge Event can be selected by user
    /// </summary>
    /// <param name="selectedEvent"></param>
    /// <param name="callback"></param>
    public void JoinChallenge(ChallengeEventData selectedEvent, Action<bool> callback)
    {
        var param = new Dictionary<string, string>();
        param.Add("challengeUniqueID", selectedEvent.uniqueID);
        this.CallCloudCode("CC_JoinChallenge", param,
            (response) =>
            {
                callback(true);
            }
        );
    }

    /// <summary>
    /// Whether the challenge is free
    /// </summary>
    /// <param name="challengeData"></param>
    /// <returns></returns>
    public bool IsFree(ChallengeEventData challengeData)
    {
        bool free = false;
        if (challengeData.firstFree)
        {
            //My Free Challenge List
            List<string> freeChallengeList = MyChallengeManager.GetFreeChallengeList();
            if (freeChallengeList != null && (freeChallengeList.IndexOf(challengeData.uniqueID) != -1))
            {
                free = true;
            }
        }
        return free;
    }

    #region CONDITIONAL TUTORIAL
    public void GetConditionalTutorial(string trigger, string triggerArg, Action<ConditionalTutorialData> callback)
    {
        var param = new Dictionary<string, string>();
        param.Add("trigger", trigger);
        if (string.IsNullOrEmpty(triggerArg))
        {
            triggerArg = string.Empty;
        }
        param.Add("triggerArg", triggerArg);

        this.CallCloudCode("CC_GetConditionalTutorial", param, (result) =>
        {
            ConditionalTutorialData data = null;
            if (result != null)
            {
                GSData gsdata = result.result.GetValueOrNull("data") as GSData;
                if (gsdata != null)
                {
                    data = GameDataLoader.DictionaryToObject<ConditionalTutorialData>(gsdata.BaseData);                  
                }
            }
            callback(data);
        });
    }

    public void UpdateConditionalTutorial(string tutorialID, bool played = true)
    {
        var param = new Dictionary<string, string>();
        param.Add("tutorialID", tutorialID);
        param.Add("played", (played == true) ? "1" : "0" );

        this.CallCloudCode("CC_UpdateConditionalTutorial", param, (result) =>
        {

        });
    }
    #endregion

    //STORE////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Gets the skip HC costs.
    /// time and cost is matched as float pair set
    /// if remind time is 0 HC cost is 0
    /// if remind time is less than 30 sec( 0 ~ 30 sec), cost is 1
    /// From (30 ~ 3600) Cost Change from 1HC to 80HC. increase Time == Linear increase cost.
    /// </summary>
    /// <returns>The skip HC costs.</returns>
    /// <param name="secondsLeft">Seconds left.</param>
    public int GetSkipHCCosts(int secondsLeft, int[] timeBorders, int[] costBorders)
    {
        if (secondsLeft < 0)
        {
            secondsLeft = 0;
        }
        if (secondsLeft <= timeBorders[0])
        {
            return costBorders[0];
        }
        if (secondsLeft > timeBorders[0] && secondsLeft <= timeBorders[1])
        {
            return costBorders[1];
        }

        //...between last 2 border entries
        int ind = 2;
        for (int i = ind; i < timeBorders.Length - 1; i++)
        {
            if (secondsLeft > timeBorders[i])
            {
                ind = i + 1;
            }
        }

        //...time between borders
        float x2 = (float)costBorders[ind];
        float x1 = (float)costBorders[ind - 1];
        float y2 = (float)timeBorders[ind];
        float y1 = (float)timeBorders[ind - 1];

        float deltaX = x2 - x1;
        float deltaY = y2 - y1;
        float deltaSec = secondsLeft - y1;
        float multipliedValue = deltaX / deltaY * deltaSec;
        float realValue = multipliedValue + x1;
        int costHCNow = (int)(realValue + 0.5F);

        return costHCNow;
    }
    #region PVP Versus Plus
    public void TouchMPStatus()
    {
        string cloudCodeName = "CC_TouchMPStatus";

        this.CallCloudCode(cloudCodeName, null, (result) =>
        {
            //Do nothings
        });
    }

    public void GetMPStatus(Action<bool> callback)
    {
        string cloudCodeName = "CC_GetMPStatus";
        this.CallCloudCode(cloudCodeName, null, (result) =>
        {
            bool exists = false;
            var dict = result.response;
            if (dict != null && dict.ContainsKey("exists"))
            {
                exists = System.Convert.ToBoolean(dict["exists"]);
            }
            callback(exists);
        });
    }
    #endregion

    #region HEARTBEAT
    /// <summary>
    /// Posts the heartbeat. not used yet
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void PostHeartbeat(Action callback)
    {
        var request = new PostHeartbeatRequest();

        BackendAPIWrapper.PostHeartbeat(request,
        () =>
        {
            callback();
        },
        (error) =>
        {
            //Do not handle further, its just a heartbeat.
        });
    }


    #endregion

    #region NEWS
    public bool RequestNews(out List<NewsItem> list)
    {
        List<NewsItem> newsList = new List<NewsItem>();
        foreach (globalNews data in GlobalAppData.instance.globalNewsList)
        {
            NewsItem item = new NewsItem();
            item.header = StringUtility.GetLocalizedString(data.header);
            item.body = StringUtility.GetLocalizedString(data.body);
            item.newsType = NewsItemType.NewsEntry;

            newsList.Add(item);
        }
        list = newsList;
        return true;
    }
    #endregion NEWS

    #region FREE CHESTS
    public void RequestFreeChestData(Action<bool, FreeChestData> callback)
    {
        FreeChestData data = new FreeChestData();
        DateTime tempDateTime = GlobalAppData.instance.GetCorrectedLocalTime();
        data.unlockTime = tempDateTime.AddHours(6);
        data.bChestReady = false;
        data.chestsCollectedToday = 2;
        data.towersDestroyed = 4;
        data.bCanClaimBattleChest = true;

        if (callback != null)
        {
            callback(true, data);
        }
    }
    #endregion FREE CHESTS

    #region STORE

    //Store buying should go throuhg cloudcode, since its safer / less time consuming.
    public void PurchaseStoreCard(StoreCardData card, bool multiple, Action<bool, StoreData> callback)
    {
        StoreData storeData = CreateStoreData();

        string cardId = card.id;
        int amount = multiple == true ? card.remainingCards : 1;
        CardCollectionInfo cardInfo = new CardCollectionInfo();
        cardInfo.uniqueID = card.id;
        cardInfo.owned = amount;

        if (card.remainingCards <= 0)
        {
            if (callback != null)
            {
                callback(true, storeData);
            }
            return;
        }

        DateTime tempDateTime = GlobalAppData.instance.GetCorrectedLocalTime();

        var param = new Dictionary<string, string>();
        param.Add("cardId", card.id);
        param.Add("amount", "" + amount);
        param.Add("localDate", "" + tempDateTime);

        this.CallCloudCode("CC_BuyStoreCards", param, (result) =>
        {
            if (result.response.ContainsKey(ERROR_MSG_CODE))
            {
                Debug.Log("BackendManager: CC_BuyStoreCard returned error: " + result.response[ERROR_MSG_CODE]);
                int errorId = (int)((double)result.response["ERROR_ID"]);
                callback(false, storeData);
            }
            else
            {
                int newSC = (int)((double)result.response["newSCAmount"]);
                GlobalAppData.instance.playerProfile.softCurrency = newSC;
                GSData injson = result.response["updatedCardCollection"] as GSData;

                Dictionary<string, CardCollectionInfo> preparingDictionary = JsonWrapper.DeserializeObject<Dictionary<string, CardCollectionInfo>>(injson.JSON);
                GlobalAppData.instance.playerProfile.cardCollection[card.id] = preparingDictionary[cardId];

                int cost = (int)((double)result.response["scCosts"]);
                UIManager.instance.UpdateHeaderSC(-cost);

                SendTransactionData("sc", cost, card.id);

                AlmeliaDDNAManager.PostBuyCardEvent(cost, cardInfo);

                callback(true, storeData);
            }
        },
        (error, errorCode) =>
        {
            Debug.Log("BackendManager: CC_BuyStoreCard returned error: " + error);
            callback(false, storeData);
        });
    }

    /// <summary>
    /// Request StoreData from backend
    /// </summary>
    public void RequestStoreData(Action<bool, StoreData> callback)
    {
        this.GetStoreStatus((success, storeStatus) =>
        {
            if (success == true)
            {
                StoreStatus.Current = storeStatus;
                //Storestatus : current StoreStatus.
                StoreData data = this.CreateStoreData();

                if (callback != null)
                {
                    callback(true, data);
                }
            }
            else if (callback != null)
            {
                callback(false, null);
            }
        });
    }

    public int GetStoreBundleID()
    {
        GlobalAppData instance = GlobalAppData.instance;
        DateTime dt = instance.GetCorrectedLocalTime();
        int weekDay = (int)dt.DayOfWeek;
        int hour = dt.Hour;
        storeScheduleConfig config = instance.storeScheduleConfigData.Find(
            (x) => (x.startDay == weekDay && x.startHour < hour));

        if (config != null)
        {
            return config.bundleID;
        }
        return 1;
    }

    private List<cardStore> getCardStore(int bundleID)
    {
        GlobalAppData instance = GlobalAppData.instance;
        int arenaLevel = instance.getArenaLevel();
        List<cardStore> cardStoreList = instance.cardStoreData.FindAll(
            (x) => (x.bundleID == bundleID && x.arena == arenaLevel));
        return cardStoreList;
    }

    private List<specialOfferData> getSpecialOffers()
    {
        GlobalAppData instance = GlobalAppData.instance;
        int arenaLevel = instance.getArenaLevel();
        DateTime dt = instance.GetServerTime();
        List<specialOfferData> specialOfferList = instance.specialOfferList.FindAll(
            (x) => ((x.getStartDate() <= dt) && (x.getEndDate() > dt) && (!(x.minArena > arenaLevel))));
        return specialOfferList;
    }

    public StoreCrateData getCrateInfo(string boxID, int arenaLevel)
    {
        StoreCrateData retCrateData = new StoreCrateData();

        luckyBoxData targetLBInfoData = LuckyBox.Helper.GetLuckyBoxData(boxID);
        if (targetLBInfoData == null)
        {
            return null;
        }
        boxTypeData targetBox = LuckyBox.Helper.GetLuckyBoxTypeData(targetLBInfoData.type);
        if (targetBox == null)
        {
            return null;
        }
        int cost = LuckyBox.Helper.GetLuckyBoxPrice(targetLBInfoData.type, arenaLevel);

        retCrateData.id = boxID;
        retCrateData.iconId = targetBox.iconID;
        retCrateData.name = targetBox.name;
        retCrateData.cost = cost;
        retCrateData.currencyCode = CurrencyType.HardCurrency;
        retCrateData.scMin = targetLBInfoData.scLootMin;
        retCrateData.scMax = targetLBInfoData.scLootMax;
        retCrateData.cardCount = targetLBInfoData.cardLootAmount;
        retCrateData.minRareCount = targetLBInfoData.guaranteedRareCards;
        retCrateData.minEpicCount = targetLBInfoData.guaranteedEpicCards;
        retCrateData.minLegendaryCount = targetLBInfoData.guaranteedLegendaryCards;

        return retCrateData;
    }

    private StoreData CreateStoreData()
    {
        GlobalAppData instance = GlobalAppData.instance;
        StoreData storeData = new StoreData();
        //when Time is repeated to two kinds of bundle data set. 
        int currentBundleID = GetStoreBundleID();
        List<cardStore> cardStoreList = getCardStore(currentBundleID);

        int arenaLevel = instance.getArenaLevel();
        storeData.specialOffers = getSpecialOffers();
        StoreCrateData wood_crate = getCrateInfo("lbi_07_" + arenaLevel, arenaLevel);
        StoreCrateData silver_crate = getCrateInfo("lbi_06_" + arenaLevel, arenaLevel);
        StoreCrateData gold_crate = getCrateInfo("lbi_08_" + arenaLevel, arenaLevel);

        storeData.crates = new List<StoreCrateData>();
        storeData.crates.Add(wood_crate);
        storeData.crates.Add(silver_crate);
        storeData.crates.Add(gold_crate);
        if (arenaLevel > 3)
        {
            StoreCrateData diamond_crate = getCrateInfo("lbi_09_" + arenaLevel, arenaLevel);
            StoreCrateData epic_crate = getCrateInfo("lbi_04_" + arenaLevel, arenaLevel);
            StoreCrateData legend_crate = getCrateInfo("lbi_05_" + arenaLevel, arenaLevel);
            storeData.crates.Add(diamond_crate);
            storeData.crates.Insert(0, epic_crate);
            storeData.crates.Insert(1, legend_crate);
        }

        storeData.cards = new List<StoreCardData>();
        foreach (cardStore data in cardStoreList)
        {
            StoreCardData tStoreCardData = new StoreCardData();
            tStoreCardData.id = data.unitDataID;
            tStoreCardData.cost = data.priceSC;
            tStoreCardData.currencyCode = CurrencyType.SoftCurrency; // cards are only sold for soft currency
            tStoreCardData.maxPurchaseAmount = data.maxPurchaseAmount;

            storeData.cards.Add(tStoreCardData);
        }
        storeData.currencyBundles = new List<currencyBundleData>();
        foreach (currencyBundleData data in instance.currencyBundles)
        {
            storeData.currencyBundles.Add(data);
        }
        storeData.softCurrencyBundles = new List<softCurrencyBundleData>();
        foreach (softCurrencyBundleData data in instance.softCurrencyBundles)
        {
            storeData.softCurrencyBundles.Add(data);
        }


        return storeData;
    }

    #endregion

    #region ACHIEVEMENTS
    public void RequestAchievementData(Action<List<AchievementInfo>> callback)
    {
        AchievementInfo infoA = new AchievementInfo();
        infoA.Name = "WINNER OF MATCHES";
        infoA.IconID = "ac_01_1";
        infoA.Description = "Win 10 matches";
        infoA.CurrentStep = 1;

        AchievementInfo infoB = new AchievementInfo();
        infoB.Name = "COLLECTOR";
        infoB.IconID = "ac_01_2";
        infoB.Description = "Collect 20 cards";
        infoB.CurrentStep = 2;

        var infoList = new List<AchievementInfo>();
        infoList.Add(infoA);

        infoList.Add(infoB);

        if (callback != null)
        {
            callback(infoList);
        }
    }
    #endregion

    #region DDNA
    public void SendTransactionData(string currencyUsed, double currencyAmount, string itemBought, float euroSpend = 0.0f )
    {
        var param = new Dictionary<string, string>();
        param.Add("currencyUsed", currencyUsed);
        param.Add("currencyAmount", currencyAmount.ToString());
        param.Add("itemBought", itemBought);
        param.Add("euroSpend", euroSpend.ToString());

        this.CallCloudCode("CC_SendTransactionData", param, (response) =>
        {
            Debug.Log("Sending Transaction Data");
        });
    }
    #endregion

    #region NPC
    public void FindNPCToPlayAgainst(bool matchForChallenge, Action<string, int, bool> successCallback)
    {
        var newParam = new Dictionary<string, string>();
        newParam.Add("matchForChallenge", matchForChallenge ? "1" : "0");
        this.CallCloudCode("CC_MatchWithNPC", newParam, (result) =>
        {
            bool played = bool.Parse(result.response["NPCPlayed"].ToString());
            successCallback((string)result.response["NPCId"], int.Parse(result.response["NPCTrophies"].ToString()), played);
        });
    }

    public void GetNPCLeaderboard(Action<List<NPCDefinition>> successCallback)
    {
        this.CallCloudCode("CC_GetNPCLeaderboard", null, (result) =>
        {
            List<NPCDefinition> participatingNPCs = new List<NPCDefinition>();
            List<System.Object> npcList = result.response["ParticipatingNPCs"] as List<System.Object>;
            foreach (var element in npcList)
            {
                participatingNPCs.Add(this.GetNPCDefinitionFromObject(element));
            }

            successCallback(participatingNPCs);
        });
    }

    private NPCDefinition GetNPCDefinitionFromObject(object element)
    {
        Dictionary<string, System.Object> dict = element as Dictionary<string, System.Object>;
        NPCDefinition npcDefinition = new NPCDefinition()
        {
            NPCId = dict["missionDataID"].ToString(),
            Trophies = int.Parse(dict["trophies"].ToString()),
            Played = bool.Parse(dict["played"].ToString())
        };
        return npcDefinition;
    }

    #endregion

    #region Clan Search
    public void SearchForClanByName(string searchTerm, Action<List<ClanData>> callback)
    {
        var param = new Dictionary<string, string>();
        param["searchTerm"] = searchTerm;

        this.CallCloudCode("CC_GetClanList", param, (result) =>
        {
            List<ClanData> foundClans = new List<ClanData>();
            var clanList = result.result.ContainsKey("clanList") ? result.result["clanList"] as List<System.Object> : new List<System.Object>();
            foreach (var clan in clanList)
            {
                foundClans.Add(GameDataLoader.DictionaryToObject<ClanData>(clan as Dictionary<string, System.Object>));
            }
            callback(foundClans);
        },
        (error, errorCode) =>
        {
            callback(new List<ClanData>());
        });
    }
    #endregion

    #region SpecialEvents
    public void RechargeBattleChestCounter(Action<bool> callback)
    {
        UnityEngine.Debug.LogWarning("RECHARGING BATTLE CHEST COUNTER");
        if (callback != null)
        {
            callback(true);
        }
    }
    #endregion SpecialEvents

    //ACHIEVEMENTS
    #region ACHIEVEMENTS
    public void GetCollectedAchievementData(Action<Dictionary<string, System.Object>, Dictionary<string, int>> callback)
    {
        this.CallCloudCode("CC_GetCollectedAchievementData", null, (result) =>
        {
            Dictionary<string, System.Object> data = null;
            Dictionary<string, int> collectedSteps = null;

            //When player played new game, CollectedAchievementData file does not exist. 
            //That returns UnDEFINED, that occurs error when deserializing so that i did this.
            if (result.response["achievementDataCollection"].GetType() == typeof(string))
            {
                if ((string)result.response["achievementDataCollection"] == "UNDEFINED")
                {
                    Debug.LogWarning("Collected achievement data is still undefined!");
                }
            }
            else
            {
                GSData injson = (GSData)result.response["achievementDataCollection"];
                data = new Dictionary<string, System.Object>();
                foreach (string currKey in injson.BaseData.Keys)
                {
                    data.Add(currKey, injson.BaseData[currKey]);
                }

                GSData injson2 = (GSData)result.response["collectedSteps"];
                collectedSteps = new Dictionary<string, int>();
                foreach (string currKey in injson2.BaseData.Keys)
                {
                    double currStepValue = (double)injson2.BaseData[currKey];
                    collectedSteps.Add(currKey, (int)currStepValue);
                }
            }

            callback(data, collectedSteps);
        },
        (error, errorCode) =>
        {
            callback(null, null);
        });
    }

    public void UpdateCollectedAchievementData(Dictionary<string, System.Object> data, Dictionary<string, int> collectedSteps, Action successCallback, Action errorCallback)
    {
        string jsonStringData = JsonWrapper.SerializeObject(data);
        string jsonStringSteps = JsonWrapper.SerializeObject(collectedSteps);

        var param = new Dictionary<string, string>();
        param.Add("achievementDataCollection", jsonStringData);
        param.Add("collectedSteps", jsonStringSteps);

        this.CallCloudCode("CC_UpdateCollectedAchievementData", param, (result) =>
        {
            successCallback();
        },
        (msg, error) =>
        {
            errorCallback();
        });
    }

    public void CollectAchievementStep(string achievementKey, int stepIndex, Action successCallback, Action errorCallback)
    {
        achievementData data = GlobalAppData.instance.achievementDataList.Find((x) => x.trackedElement == achievementKey);

        Dictionary<string, System.Object> tmpDict = new Dictionary<string, System.Object>();
        tmpDict.Add("AchievementKey", achievementKey);
        tmpDict.Add("AchievementStep", stepIndex);
        tmpDict.Add("RewardAmount", data.GetReward1AmountPerStep()[stepIndex - 1]);
        tmpDict.Add("XPAmount", data.GetReward2AmountPerStep()[stepIndex - 1]);

        string dictString = JsonWrapper.SerializeObject(tmpDict);

        var param = new Dictionary<string, string>();
        param.Add("data", dictString);

        this.CallCloudCode("CC_CollectAchievementStep", param, (result) =>
        {
            successCallback();
        },
        (msg, error) =>
        {
            errorCallback();
        });
    }

    #endregion ACHIEVEMENTS

    #region CAMPAIGN

    public void UpdateCampaignProgress(string missionName, int missionProgress, Action successCallback, Action errorCallback)
    {
        var param = new Dictionary<string, string>();
        param.Add("missionName", missionName);
        param.Add("missionProgress", missionProgress.ToString());

        this.CallCloudCode("CC_UpdateCampaignProgress", param, (result) =>
        {
            if (result.response != null && result.response.ContainsKey("NewHand"))
            {
                GSData returnedHand = result.response["NewHand"] as GSData;

                HandData newHand = JsonWrapper.DeserializeObject<HandData>(returnedHand.JSON);
                GlobalAppData.instance.playerProfile.hands[0] = newHand;
            }


            if (result.response != null && result.response.ContainsKey("CommanderCollection"))
            {
                System.Object cc = result.response["CommanderCollection"];
                List<string> returnedCommanderCollection = new List<string>();

                System.Collections.IList collection = cc as System.Collections.IList;
                foreach (var commander in collection)
                {
                    returnedCommanderCollection.Add(commander as string);
                }

                GlobalAppData.instance.playerProfile.CommanderCollection = returnedCommanderCollection;
            }

            if (result.response != null && result.response.ContainsKey("NewCommanderId"))
            {
                string newCommanderId = result.response["NewCommanderId"] as string;
                GlobalAppData.instance.playerProfile.NewCommanderId = newCommanderId;
            }
            
            successCallback();
        },
        (msg, error) =>
        {
            errorCallback();
        });
    }
    #endregion

    #region Pre Match With Enemy
    /// <summary>
    /// Pre Update My Trophy for Match Type...?
    /// </summary>
    public void PreMatchTrophyUpdate(int enemyTrophies, MatchType matchType)
    {
        var param = new Dictionary<string, string>();
        param.Add("otherPlayerTrophies", enemyTrophies.ToString());
        param.Add("matchType", ((int)matchType).ToString());

        this.CallCloudCode("CC_PreMatchTrophyUpdate", param, (result) =>
        {
            int newTrophyValue = (int)((double)result.response["newTrophyCount"]);
            GlobalAppData.instance.playerProfile.trophies = newTrophyValue;
        });
    }
    #endregion

    #region Player Data Collector

    public void GetCollectedPlayerData(Action<Dictionary<string, System.Object>> successCallback, Action<String> errorCallback)
    {
        this.CallCloudCode("CC_GetCollectedPlayerData", null, (result) =>
        {
            Dictionary<string, System.Object> data = null;


            if (result.response.ContainsKey ("ERROR") )
            {
                errorCallback(result.response["ERROR"].ToString());
                return;
            }
            else
            {
                GSData injson = (GSData)result.response["playerDataCollection"];
                data = new Dictionary<string, System.Object>();
                foreach (string currKey in injson.BaseData.Keys)
                {
                    data.Add(currKey, injson.BaseData[currKey]);
                }
            }

            successCallback(data);
        },
        (msg, error) =>
        {
            errorCallback(msg);
        });
    }

    public void UpdateCollectedPlayerData(Dictionary<string, System.Object> data, Action successCallback, Action<String> errorCallback)
    {
        string jsonStringData = JsonWrapper.SerializeObject(data);

        var param = new Dictionary<string, string>();
        param.Add("playerDataCollection", jsonStringData);

        this.CallCloudCode("CC_UpdateCollectedPlayerData", param, (result) =>
        {
            successCallback();
        },
        (msg, error) =>
        {
            errorCallback(msg);
        });
    }

    #endregion

    #region Missions

    public void CollectCardRewardsForMissionPoints(string missionId, int rewardPoints, Action<Dictionary<string, CardCollectionInfo>> successCallback)
    {
        var param = new Dictionary<string, string>();
        param.Add("missionId", missionId);
        param.Add("points", rewardPoints.ToString());

        Dictionary<string, CardCollectionInfo> collectedData = null;

        this.CallCloudCode("CC_CollectCardRewardsForMissionPoints", param, (result) =>
        {
            if (result.response.ContainsKey(ERROR_MSG_CODE))
            {
                Debug.LogError($"GameSparks returned an error message when collecting card rewards from mission reward! GameSparks-ErrorMsg: {result.response[ERROR_MSG_CODE]}");
            }
            else
            {
                GSData injson = (GSData) result.response["cards"];
            
                collectedData = new Dictionary<string, CardCollectionInfo>();
                foreach(string cardID in injson.BaseData.Keys)
                {
                    collectedData.Add(cardID, CardCollectionInfo.CreateWithValues(cardID, 1, (int)((double)injson.BaseData[cardID])));
                }

                //merge rewards into player profile
                foreach (string cardID in collectedData.Keys)
                {
                    GlobalAppData.instance.playerProfile.cardCollection.MergeOrInsertValue(cardID, collectedData[cardID], (x, y) => CardCollectionInfo.CreateWithValues(x.uniqueID, x.level, x.owned + y.owned));
                }

                successCallback(collectedData);
            }
        }, (errorMsg, errorType) =>
        {
            Debug.LogError($"There was an error when collecting card rewards from mission reward! ErrorType : {errorType} with ErrorMsg: {errorMsg}");
        });
    }

    #endregion

    #region Clan battle

    public void ClanRequestFriendlyBattle(string selectedMap, Action<string, GameMode> successCallback, Action<string> errorCallback)
    {
        var param = new Dictionary<string, string>();
        param.Add("selectedMap", selectedMap);

        this.CallCloudCode("CC_RequestClanFriendlyBattle", param, (result) =>
        {
            if (result.response != null && result.response.ContainsKey(ERROR_MSG_CODE))
            {
                Debug.LogError($"BackendManager: There was an error when requesting a friendly battle! ErrorMsg: {result.response[ERROR_MSG_CODE]}");
                var battleId = (string)result.response.GetValueOrNull("battleId");
                errorCallback(battleId);
            }
            else
            {
                string battleId = result.response["battleId"].ToString();
                GameMode gameMode = EnumHelper.ParseValue<GameMode>(result.response["selectedMap"].ToString());

                Debug.Log($"BackendManager: Successfully requested a friendly battle.");
                successCallback(battleId, gameMode);


            }
        }, (errorMsg, errorType) =>
        {
            Debug.LogError($"BackendManager: There was an error when requesting a friendly battle! ErrorType: {errorType} ErrorMsg: {errorMsg}");
            errorCallback(null);
        });
    }

    public void ClanAcceptFriendlyBattle(string battleId, Action<string, GameMode> successCallback, Action errorCallback)
    {
        var param = new Dictionary<string, string>();
        param.Add("battleId", battleId);

        this.CallCloudCode("CC_AcceptFriendlyBattleRequest", param, (result) =>
        {
            if (result.response != null && result.response.ContainsKey(ERROR_MSG_CODE))
            {
                Debug.LogError($"BackendManager: There was an error when requesting a friendly battle! ErrorMsg: {result.response[ERROR_MSG_CODE]}");
                errorCallback();
            }
            else
            {
                string id = result.response["battleId"].ToString();
                GameMode gameMode = EnumHelper.ParseValue<GameMode>(result.response["selectedMap"].ToString());

                Debug.Log($"BackendManager: Successfully accepted friendly battle.");
                successCallback(id, gameMode);
            }
        }, (errorMsg, errorType) =>
        {
            Debug.LogError($"BackendManager: There was an error when accepting a friendly battle! ErrorType: {errorType} ErrorMsg: {errorMsg}");
            errorCallback();
        });
    }

    public void ClanSendFriendlyBattleFinished(string battleId, MatchConfig matchConfig, MatchResult matchResult, Action<bool> successCallback, Action errorCallback)
    {
        var battlePointsPerPlayer = new Dictionary<string, int>();
        var localPlayerName = GlobalAppData.instance.playerProfile.username;
        var enemyPlayerName = matchConfig.EnemyInfo.Name;

        battlePointsPerPlayer.Add(localPlayerName, matchResult.LocalPlayerBattlePoints);
        battlePointsPerPlayer.Add(enemyPlayerName, matchResult.OtherPlayerBattlePoints);

        var param = new Dictionary<string, string>();
        param.Add("battleId", battleId);
        param.Add("battlePointsPerPlayer", JsonWrapper.SerializeObject(battlePointsPerPlayer));

        this.CallCloudCode("CC_FinishFriendlyBattle", param, (result) =>
        {
            if (result.response != null && result.response.ContainsKey(ERROR_MSG_CODE))
            {
                Debug.LogError($"BackendManager: There was an error when requesting a friendly battle! ErrorMsg: {result.response[ERROR_MSG_CODE]}");
                errorCallback();
            }
            else
            {
                Debug.Log($"BackendManager: Successfully send friendly battle result.");
                successCallback(true);
            }
        }, (errorMsg, errorType) =>
        {
            Debug.LogError($"BackendManager: There was an error when send friendly battle result! ErrorType: {errorType} ErrorMsg: {errorMsg}");
            errorCallback();
        });
    }

    public void ClanCancelFriendlyBattleRquest(string battleId, Action<bool> successCallback, Action errorCallback)
    {
        var param = new Dictionary<string, string>();
        param.Add("battleId", battleId);

        this.CallCloudCode("CC_CancelFriendlyBattle", param, (result) =>
        {
            if (result.response != null && result.response.ContainsKey(ERROR_MSG_CODE))
            {
                Debug.LogError($"BackendManager: There was an error when cancelling a friendly battle! ErrorMsg: {result.response[ERROR_MSG_CODE]}");
                errorCallback();
            }
            else
            {
                Debug.Log($"BackendManager: Successfully cancelled friendly battle result.");
                successCallback(true);
            }
        }, (errorMsg, errorType) =>
        {
            Debug.LogError($"BackendManager: There was an error when cancelling a friendly battle! ErrorType: {errorType} ErrorMsg: {errorMsg}");
            errorCallback();
        });
    }

    #endregion

    #region PlayerProfile

    public void GetPlayerData(string lookupName, PlayerSearchType searchMethod, Action<ProfileData, ClanInfo, bool> successCallback, Action<string> errorCallback)
    {
        var param = new Dictionary<string, string>();

        int searchMethodType = (int)searchMethod;

        param.Add("lookupName", lookupName);
        param.Add("searchMethod", searchMethodType.ToString());

        this.CallCloudCode("CC_GetPlayerProfile", param, (result) =>
        {
            if (result.response == null || result.response.ContainsKey(ERROR_MSG_CODE))
            {
                string errorMsg = "UNKNOWN ERROR";
                if (result.response != null)
                {
                    errorMsg = result.response[ERROR_MSG_CODE].ToString();
                }

                errorCallback(errorMsg);
            }
            else
            {
                try
                {
                    string profileJson = result.response["profile"].ToString();
                    ProfileData returnedProfile = JsonWrapper.DeserializeObject<ProfileData>(profileJson);

                    bool playerIsMe = (bool) result.response["isLocalProfile"];

                    GSData injson = (GSData)result.response["clanInfo"];
                    ClanInfo clanInfo = new ClanInfo() { ClanName = string.Empty, ClanEmblemId = 0 };

                    if (injson != null)
                    {
                        clanInfo.ClanName    = (injson.BaseData["ClanName"] != null)      ? injson.BaseData["ClanName"].ToString()    : null;
                        clanInfo.ClanEmblemId= (injson.BaseData["ClanEmblemId"] != null)  ? (int)((double)injson.BaseData["ClanEmblemId"]) : 0;
                    }
                    Debug.Log($"BackendManager: Successfully got player profile with username.");
                    successCallback(returnedProfile, clanInfo, playerIsMe);
                }
                catch (System.Exception ex)
                {
                    Debug.LogException(ex);
                    errorCallback("UNKNOWN ERROR");
                }
            }
        }, (errorMsg, errorType) =>
        {
            errorCallback(errorMsg);
        });
    }
    #endregion

    #region CardUpgrade

    public void UpgradeCard(CardCollectionInfo cardToUpgrade, Action<CardCollectionInfo, int> successCallback, Action<string> errorCallback)
    {
        var param = new Dictionary<string, string>();
        param.Add("cardId", cardToUpgrade.uniqueID);

        int oldXP = GlobalAppData.instance.playerProfile.xp;

        this.CallCloudCode("CC_UpgradeCardSimple", param, (result) =>
        {
            object errorValue = result.response.GetValueOrNull(ERROR_MSG_CODE);

            if (errorValue != null)
            {
                Debug.LogError($"There was an error when upgrading card with id: {cardToUpgrade.uniqueID}. ErrorMsg:{errorValue.ToString()}");
                errorCallback(errorValue.ToString());
            }
            else
            {
                GSData updatedCardData = result.response["updatedCardCollectionEntry"] as GSData;
                CardCollectionInfo updatedCard = JsonWrapper.DeserializeObject<CardCollectionInfo>(updatedCardData.JSON);
                GlobalAppData.instance.playerProfile.cardCollection[updatedCard.uniqueID] = updatedCard;

                int newXP = (int)((double)result.response["newXPAmount"]);
                GlobalAppData.instance.playerProfile.xp = newXP;

                int newSC = (int)((double)result.response["newSCAmount"]);
                GlobalAppData.instance.playerProfile.softCurrency = newSC;

                int gainedXP = newXP - oldXP;

                successCallback(updatedCard, gainedXP);
                BackendManager.OnCollectCardUpgrade(updatedCard.uniqueID, gainedXP, updatedCard.level);
            }
        }, (errorMsg, errorType) =>
        {
            errorCallback(errorMsg);
        });
    }
    #endregion
    #region Special Offers

    public void GetAlreadyBoughtSpecialOffers(Action successCallback, Action errorCallback)
    {
        this.CallCloudCode($"CC_GetBoughtSpecialOffers", null, (result) => 
        {
            List<string> listOfBoughtSpecialOffers = new List<string>();

            var returnedList = result.response["boughtSpecialOffers"] as List<System.Object>;
            foreach(var id in returnedList)
            {
                listOfBoughtSpecialOffers.Add(id.ToString());
            }

            GlobalAppData.instance.BoughtSpecialOffers = listOfBoughtSpecialOffers;
            successCallback();
        }, (errorMsg, errorType) => 
        {
            Debug.LogError($"There was an error when receiving aleady bought special offers info from backend!");
            errorCallback();
        });
    }

    public void BuySpecialOffer(string specialOfferId, Action successCallback, Action errorCallback)
    {
        var param = new Dictionary<string, string>();
        param.Add("specialOfferId", specialOfferId);

        this.CallCloudCode("CC_BuySpecialOffer", param, (result) =>
        {
            if (result.response.ContainsKey(ERROR_MSG_CODE))
            {
                Debug.LogError($"There was an error when purchasing special offer: {result.response[ERROR_MSG_CODE]}");
                errorCallback();
            }
            else
            {
                int newSCValue = (int)((double)result.response["updatedSCAmount"]); 
                int newHCValue = (int)((double)result.response["updatedHCAmount"]); 

                int scDifference = GlobalAppData.instance.playerProfile.softCurrency - newSCValue;
                int hcDifference = GlobalAppData.instance.playerProfile.hardCurrency - newHCValue;
                
                GlobalAppData.instance.playerProfile.softCurrency = newSCValue;
                GlobalAppData.instance.playerProfile.hardCurrency = newHCValue;

                CardCollectionInfo updatedCard = this.GetResultAsType<CardCollectionInfo>(result.response["updatedCollectionEntry"]);
                GlobalAppData.instance.playerProfile.cardCollection[updatedCard.uniqueID] = updatedCard;

                var updatedBSOList = new List<string>();
                var returnedList = result.response["updatedBoughtSpecialOffers"] as List<System.Object>;
                foreach(var id in returnedList)
                {
                    updatedBSOList.Add(id.ToString());
                }
                GlobalAppData.instance.BoughtSpecialOffers = updatedBSOList;

                if (hcDifference > 0)
                {
                    Instance.SendTransactionData("hc", hcDifference, specialOfferId);
                }
                else
                {
                    Instance.SendTransactionData("sc", scDifference, specialOfferId);
                }

                successCallback();
                AlmeliaDDNAManager.PostBuySpecialOffer(specialOfferId);
            }
        }, (errorMsg, errorType) =>
        {
            Debug.LogError($"There was an error when purchasing special offer: {errorMsg}");
            errorCallback();
        });
    }

    #endregion

    #region Multiplayer Lucky Box Collecting

    public void CollectMultiplayerLuckyBox(int availableLuckyBoxes, Action<CollectLuckyBoxResultData> successCallback, Action<string> errorCallback)
    {
        var param = new Dictionary<string, string>();
        param.Add("remainingLBAmount", availableLuckyBoxes.ToString());

        this.CallCloudCode("CC_CollectMultiplayerLuckyBox", param, (result) =>
        {
            if (result.response.ContainsKey(ERROR_MSG_CODE))
            {
                Debug.LogError($"BackendManager: There was an error when collecting multiplayer reward box: {result.response[ERROR_MSG_CODE]}");
                errorCallback(result.response[ERROR_MSG_CODE].ToString());
            }
            else
            {
                CollectLuckyBoxResultData retLuckyBoxResult = new CollectLuckyBoxResultData();
                string type = result.response["type"].ToString();

                if (type == "coinBox")
                {
                    retLuckyBoxResult.BoxItem = this.GetResultAsType<CollectLuckyBoxResultData.Box>(result.response["reward"]);
                }
                else if (type == "lockedLB")
                {
                    retLuckyBoxResult.LBUnlockInfo = this.GetResultAsType<LuckyBoxUnlockInfo>(result.response["reward"]);

                    retLuckyBoxResult.BoxSlot = (int)(double)result.response["slot"];
                    GlobalAppData.instance.playerProfile.luckyBoxInventory[retLuckyBoxResult.BoxSlot] = retLuckyBoxResult.LBUnlockInfo;
                }

                successCallback(retLuckyBoxResult);
            }
        }, (errorMsg, errorType) => 
        {
            errorCallback(errorMsg);
        });
    }

    public void StartUnlockingLuckyBoxInSlot(int boxSlot, Action<LuckyBoxUnlockInfo> successCallback, Action<string> errorCallback)
    {
        var param = new Dictionary<string, string>();
        param.Add("boxSlot", boxSlot.ToString());

        this.CallCloudCode("CC_StartUnlockingLuckyBox", param, (result) => 
        {
            if (result.response.ContainsKey(ERROR_MSG_CODE))
            {
                Debug.LogError($"BackendManager: There was an error when collecting multiplayer reward box: {result.response[ERROR_MSG_CODE]}");
                errorCallback(result.response[ERROR_MSG_CODE].ToString());
            }
            else
            {
                LuckyBoxUnlockInfo updatedBoxInfo = this.GetResultAsType<LuckyBoxUnlockInfo>(result.response["updatedBoxInfo"]);
                GlobalAppData.instance.playerProfile.luckyBoxInventory[boxSlot] = updatedBoxInfo;

                if (successCallback != null)
                {
                    successCallback(updatedBoxInfo);
                }
            }
        }, (errorMsg, errorType) =>
        {
            errorCallback(errorMsg);
        });
    }

    private T GetResultAsType<T>(System.Object resultEntry) where T : new()
    {
        GSData updatedBoxInfoData = resultEntry as GSData;
        T returnValue = JsonWrapper.DeserializeObject<T>(updatedBoxInfoData.JSON);
        return returnValue;
    }

    #endregion
}
