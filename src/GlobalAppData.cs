/*
 * Holds the game's static tables loaded from asset bundles, the player's profile, and thin
 * wrappers over the backend service, all reached through one persistent instance in the static
 * instance field. Awake claims that instance, keeps it across scene loads and reads saved
 * preferences. PrepareGameData must then run as a coroutine: it loads the listed tables in
 * sequence, indexes most of them by unique ID, builds per-rarity upgrade costs, and only then
 * enables the backend object and raises OnDataReady. Profile edits reach the server through
 * SaveProfileToServer, which shows a screen overlay until the backend answers. DownloadServerTime
 * stores clock offsets that the time helpers, the pause handling and the daily countdown apply to
 * the device clock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Zaltavik;
using UnityEngine.UI;
using System.Xml.Serialization;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing.Security;
using Facebook.Unity;

#region SPLIT_BASE_GLOBALMETHODS
public partial class GlobalAppData : MonoBehaviour
{
	#region Singletons
	/// <summary>
	/// The one live instance, set by the first Awake and cleared in OnDestroy when that instance
	/// goes away; later copies destroy themselves.
	/// </summary>
	public static GlobalAppData instance;
	#endregion

	#region Enums
	/// <summary>
	/// Load progress of the static tables: NotReady until loading finishes, Downloaded once every
	/// listed file has been read, Ready after the lookup dictionaries and upgrade costs are built.
	/// PrepareGameData reports success only for Ready.
	/// </summary>
	public enum DataStatus
	{
		NotReady,
		Downloaded,
		Ready
	}
	#endregion

	#region CONSTS
	/// <summary>
	/// Seconds the app must stay paused before the return-from-pause callback runs, used when
	/// SetAppReturnFromPauseAction gets no wait time.
	/// </summary>
	private const float RESTART_APP_TIMER = 30.0f;
	#endregion

	#region Status Variables
	public DataStatus status;
	/// <summary>
	/// Runs after a long enough pause; while it is null, HandleRestartApp ignores pause events
	/// entirely.
	/// </summary>
	private Action ReturnFromAppPauseCallback;
	private float MinimumPauseTimeBeforeCallingAction;

	public bool HandleAppReturnFromPause
	{
		get
		{
			return ReturnFromAppPauseCallback != null;
		}
	}
	#endregion

	#region Version
	private const string gameVersionID = "gameVersion";
	#endregion

	#region GameData Related Variables
	#region Assets
	[SerializeField]
	private List<Sprite> clanBadges = new List<Sprite>();
	public List<Sprite> ClanBadges
	{
		get
		{
			return clanBadges;
		}
	}
	/// <summary>
	/// Source of the asset-bundle JSON tables; cleared after a full load, and LoadAllGameData does
	/// nothing while it is null.
	/// </summary>
	[SerializeField] private GameDataLoader dataLoader;

	/// <summary>
	/// Backend wrapper that most calls below hand off to; its GameObject is enabled only once the
	/// game data is Ready.
	/// </summary>
	[SerializeField] private BackendManager onlineServices;

	public ClanInfo PlayerClanInfo;

	private const string activeDeckIndexID = "activeDeckIndex";
	/// <summary>
	/// Index into playerProfile.hands of the deck in use, mirrored in PlayerPrefs so it survives
	/// restarts.
	/// </summary>
	public int activeDeckIndex { get; private set; }
	#endregion

	#region LuckyBox
	public LuckyBox.LuckyBoxStatus luckyBoxStatus;
	#endregion
	#endregion
	#region ProfileData
	public ProfileData playerProfile { get; set; }

	/// <summary>
	/// Returns null instead of throwing when no instance exists yet.
	/// </summary>
	public static ProfileData MyProfile
	{
		get
		{
			if (GlobalAppData.instance != null)
				return GlobalAppData.instance.playerProfile;
			return null;
		}
	}
	/// <summary>
	/// Callback for the save in flight; only one is held, so a second save started before the first
	/// answers replaces it.
	/// </summary>
	private Action<bool> saveProfileCallback;

	public bool bClanStatusChanged = false;
	#endregion

	#region Finished Games
	/// <summary>
	/// This triggers when everything finishes.
	/// </summary>
	public event Action OnDataReady = delegate { };
	#endregion

	// Time
	int ServerTimeDifference = 0;
	/// <summary>
	/// Seconds added to DateTime.Now by the time helpers. ServerTimeDifference compares server time
	/// with the local clock counted as if it were UTC, LocalTimeDifference compares it with the
	/// real UTC clock. Both stay 0 until DownloadServerTime answers.
	/// </summary>
	int LocalTimeDifference = 0;

	// Game Data
	public List<unitData> units = new List<unitData>();
	/// <summary>
	/// Filled from units after loading. Most list and dictionary pairs below work the same way: the
	/// dictionary is replaced by a case-insensitive one keyed by uniqueID.
	/// </summary>
	public Dictionary<string, unitData> unitsDictionary = new Dictionary<string, unitData>();
	public List<CommanderData> commanderData = new List<CommanderData>();
	public Dictionary<string, CommanderData> commanderDataDictionary = new Dictionary<string, CommanderData>();
	public List<StatModData> statMods = new List<StatModData>();
	public Dictionary<string, StatModData> statModsDictionary = new Dictionary<string, StatModData>();
	public List<attackData> weapons = new List<attackData>();
	public Dictionary<string, attackData> weaponsDictionary = new Dictionary<string, attackData>();
	public List<damageData> attacks = new List<damageData>();
	public Dictionary<string, damageData> attacksDictionary = new Dictionary<string, damageData>();
	public List<healData> heals = new List<healData>();
	public Dictionary<string, healData> healsDictionary = new Dictionary<string, healData>();
	/// <summary>
	/// Union of attacksDictionary and healsDictionary in one key space, built after both are
	/// indexed; an ID shared by an attack and a heal makes Dictionary.Add throw during loading.
	/// </summary>
	public Dictionary<string, weaponEffectData> weaponEffectsDictionary = new Dictionary<string, weaponEffectData>();
	public List<cardUpgradeMatrix> cardUpgradeMatrices = new List<cardUpgradeMatrix>();
	public List<playerLevelConfig> playerLevelConfigs = new List<playerLevelConfig>();
	public List<arenaData> arenaDataList = new List<arenaData>();
	/// <summary>
	/// Keyed by each arena's Arena number, not by its position in the list.
	/// </summary>
	public Dictionary<int, arenaData> arenaDataDictionary = new Dictionary<int, arenaData>();

	// Bots for Multiplayer Bot and Campaign Mode
	public List<multiplayerBotData> multiplayerBotData = new List<multiplayerBotData>();
	public Dictionary<string, multiplayerBotData> multiplayerBotDataDictionary = new Dictionary<string, multiplayerBotData>();

	// Campaign Mode
	public List<missionData> missionData = new List<missionData>();
	public Dictionary<string, missionData> missionDataDictionary = new Dictionary<string, missionData>();

	/// <summary>
	/// Multiplayer bots and campaign missions merged in one key space, so missions are stored here
	/// as multiplayerBotData; a mission ID equal to a bot ID makes the merge throw.
	/// </summary>
	public Dictionary<string, multiplayerBotData> allBotDataDictionary = new Dictionary<string, multiplayerBotData>();
	// Store
	public List<cardStore> cardStoreData = new List<cardStore>();
	public List<boxStore> boxStoreData = new List<boxStore>();
	public List<storeScheduleConfig> storeScheduleConfigData = new List<storeScheduleConfig>();
	public List<currencyBundleData> currencyBundles = new List<currencyBundleData>();
	public List<softCurrencyBundleData> softCurrencyBundles = new List<softCurrencyBundleData>();

	// Global Variables and News
	public List<GlobalVariables> globalVariables = new List<GlobalVariables>();
	public GlobalVariableDictionary globalVariableDictionary = new GlobalVariableDictionary();
	public List<globalNews> globalNewsList = new List<globalNews>();

	public List<StringTable> stringTable = new List<StringTable>();
	/// <summary>
	/// Case-insensitive lookup by uniqueID; loading replaces this object with a new one built the
	/// same way.
	/// </summary>
	public Dictionary<string, StringTable> stringDictionary = new Dictionary<string, StringTable>(StringComparer.OrdinalIgnoreCase);
	/// <summary>
	/// Lookup by the pair (uniqueID, category), so one ID can hold different strings per category;
	/// only GenerateStringDB fills it.
	/// </summary>
	public Dictionary<Tuple<string, string>, StringTable> stringDB = new Dictionary<Tuple<string, string>, StringTable>();

	public List<luckyBoxData> luckyBoxes = new List<luckyBoxData>();
	public Dictionary<string, luckyBoxData> luckyBoxDictionary = new Dictionary<string, luckyBoxData>();

	public List<boxTypeData> boxTypes = new List<boxTypeData>();

	// Rewards
	public List<SeasonConfig> seasonConfig = new List<SeasonConfig>();
	public List<rewardData> rewardDataList = new List<rewardData>();
	public Dictionary<string, rewardData> rewardDictionary = new Dictionary<string, rewardData>();

	// Achievements
	public List<achievementData> achievementDataList = new List<achievementData>();
	public Dictionary<string, achievementData> achievementDictionary = new Dictionary<string, achievementData>();
	public List<MatchType> DEBUG_ListMatchReward = new List<MatchType>();
	public List<versionConfig> versionConfig = new List<versionConfig>();

	public List<ChallengeEventData> challengeEventList = new List<ChallengeEventData>();
	public Dictionary<string, ChallengeEventData> challengeEventDataDictionary = new Dictionary<string, ChallengeEventData>();

	public List<specialOfferData> specialOfferList = new List<specialOfferData>();
	public Dictionary<string, specialOfferData> specialOfferDataDictionary = new Dictionary<string, specialOfferData>();
	public List<string> BoughtSpecialOffers;

	// Arena changed
	public event Action<int, bool> OnNewArena = delegate { };
	/// <summary>
	/// Set when updateArenaLevel moves the player up; nothing in this class sets it back to false.
	/// </summary>
	public bool arenaRankedUp = false;
}
#endregion
#region COLLAPSE
#region SPLIT_BASE_GENERAL_CLIENT_METHOD
public partial class GlobalAppData : MonoBehaviour
{
	/// <summary>
	/// Language chosen at startup by SetLocalisationIndex.
	/// </summary>
	public LanguageCode LocalisationID {get;set;}

	public bool bScrollToCurrency { get; set; }
	public bool bOpenChallenges { get; set; }
	/// <summary>
	/// InitializePlayerPrefs runs before the singleton check, so a duplicate also reads preferences
	/// before it destroys itself. Duplicates also subscribe to OnNewArena, and their OnDestroy
	/// removes that subscription again.
	/// </summary>
	void Awake()
	{
		// Init version
		InitializePlayerPrefs();
		if (instance == null)
		{
			instance = this;
			GameObject.DontDestroyOnLoad(this.gameObject);
			SetLocalisationIndex();
        }
        else if (instance != this)
		{
			Destroy(this.gameObject);
		}
		OnNewArena += GlobalAnalyticsManager.OnNewArena;
    }
	private void OnDestroy () {
		OnNewArena -= GlobalAnalyticsManager.OnNewArena;
		// Only the registered instance clears the static reference, so a destroyed duplicate
		// leaves the live one in place.
		if (instance == this) instance = null;
	}
	/// <summary>
	/// A saved preference wins. Otherwise the system language picks DE for German and EN for
	/// English and for every other language.
	/// </summary>
	void SetLocalisationIndex()
	{
		string PPLocalizationId = "LocalisationID";
		if( PlayerPrefs.HasKey( PPLocalizationId))
		{
			LocalisationID = (LanguageCode)PlayerPrefs.GetInt( PPLocalizationId);
		}
		else
		{
			switch( Application.systemLanguage)
			{
			case SystemLanguage.English:
				{
					LocalisationID = LanguageCode.EN;
				}break;
			case SystemLanguage.German:
				{
					LocalisationID = LanguageCode.DE;
				}break;
			default:
				{
					LocalisationID = LanguageCode.EN;
				}break;
			}
		}
	}

	private void Update()
	{
		GetServerTime();
	}

	private void OnApplicationPause(bool pause)
	{
		HandleRestartApp(pause);
	}

	/// <summary>
	/// A waitTime of -1, the default, means RESTART_APP_TIMER (30 seconds); any other value, 0
	/// included, is used as given. A new callback replaces the previous one.
	/// </summary>
	public void SetAppReturnFromPauseAction(Action returnFromPauseCallback, float waitTime=-1.0f)
	{
		float time = waitTime;
		if(waitTime == -1.0f)
			time = RESTART_APP_TIMER;
		ReturnFromAppPauseCallback = returnFromPauseCallback;
		MinimumPauseTimeBeforeCallingAction =time;
	}
	DateTime lastPausedTime;
	/// <summary>
	/// On pause it records the corrected local time, unless no user is logged in, a match other
	/// than MultiplayerVsNPC is running, or an input field has focus outside a match. Any of those
	/// turns the event into the resume branch. On resume the callback runs only if a pause time was
	/// recorded and more than MinimumPauseTimeBeforeCallingAction seconds have passed. Example:
	/// paused at 10:00:00 and resumed at 10:00:45 with the default 30 s gives 45 &gt; 30, so the
	/// callback runs.
	/// </summary>
	void HandleRestartApp(bool pauseStatus)
	{
		if (!HandleAppReturnFromPause)
			return;
		if(pauseStatus)
		{
			GlobalAppData appData = GlobalAppData.instance;
			if(appData == null || appData.playerProfile == null || string.IsNullOrEmpty(appData.playerProfile.username))
			{
				pauseStatus = false;
			}
			else if(GameManager.Instance.InMatch)
			{
				// Inside a match, only MultiplayerVsNPC pauses are timed; other match types never
				// start the timer.
				if(GameManager.Instance.CurrentMatchConfig.MatchType != MatchType.MultiplayerVsNPC)
				{
					pauseStatus = false;
				}
			}
			else
			{
				InputField[] inputFields = GameObject.FindObjectsOfType<InputField>();
				foreach (InputField inputField in inputFields) 
				{
					if(inputField.isFocused)
					{
						Debug.LogFormat("[SSLog] Prevents pause. Inputfield has focus.");
						pauseStatus = false;
					}
				}
			}
		}
		if (pauseStatus)
		{
			lastPausedTime = GetCorrectedLocalTime();
			Debug.LogFormat("[SSLog] paused at {0} sec", lastPausedTime);
		}
		else
		{
			DateTime currentTime = GetCorrectedLocalTime();
			// A pause that was blocked by the checks above, or a resume with no pause, has no
			// recorded pause time and runs no callback.
			TimeSpan elapsedTimeInSeconds = (currentTime - lastPausedTime);
			float elapsedDiffTime = (float)elapsedTimeInSeconds.TotalSeconds;
			Debug.LogFormat("[SSLog] back from pause : {0} sec elapsed", elapsedDiffTime);
			if (lastPausedTime != new DateTime() && elapsedDiffTime > MinimumPauseTimeBeforeCallingAction)
			{
				Debug.LogFormat("[SSLog] Restart the app. Paused for {0} sec", elapsedDiffTime);
				ReturnFromAppPauseCallback();
			}
			// Resetting to default after every resume means each recorded pause can trigger the
			// callback at most once.
			lastPausedTime = new DateTime();
		}
	}

	/// <summary>
	/// Writes the client version to PlayerPrefs when none is stored or the stored one is older; a
	/// newer stored version is kept. System.Version throws on a stored string that is not a valid
	/// version. The deck index is then restored, and on first run it defaults to 0 and is saved.
	/// </summary>
	private void InitializePlayerPrefs()
	{
		//Get any extra player prefs information
		bool wasUpdated = false;
		Version gameVersion = GameVersion.ClientGameVersion;
		if (PlayerPrefs.HasKey(gameVersionID))
		{
			string prefVersion = PlayerPrefs.GetString(gameVersionID);

			Version prVer = new Version(prefVersion);

			if (prVer.CompareTo(gameVersion) < 0)
			{
				wasUpdated = true;
			}
		}
		else
		{
			wasUpdated = true;
		}

		if (wasUpdated)
		{
			PlayerPrefs.SetString(gameVersionID, gameVersion.ToString());
		}

        if (PlayerPrefs.HasKey(activeDeckIndexID))
        {
            activeDeckIndex = PlayerPrefs.GetInt(activeDeckIndexID);    
        }
        else
        {
            activeDeckIndex = 0;
            PlayerPrefs.SetInt(activeDeckIndexID, activeDeckIndex);
        }
	}

	/// <summary>
	/// Updates the index, PlayerPrefs and the profile's currentHand together; no server save
	/// happens here.
	/// </summary>
	public void ChangeHandIndex(int newIndex)
	{
        activeDeckIndex = newIndex;
        PlayerPrefs.SetInt(activeDeckIndexID, activeDeckIndex);
		playerProfile.currentHand = activeDeckIndex;
	}

	/// <summary>
	/// Per-rarity upgrade cost tables built by PrepareUpgradeMatrix: index 0 common, 1 rare, 2
	/// epic, 3 special.
	/// </summary>
	public UpgradeData[] upgrades { get; private set; }

	/// <summary>
	/// Gets the backend manager.
	/// </summary>
	/// <returns>The backend manager.</returns>
	public BackendManager GetBackendManager()
	{
		return onlineServices;
	}

	/// <summary>
	/// Loads the game data unless it is already ready, then reports whether it is ready.
	/// </summary>
	/// <param name="callback">Called with true when the data is ready.</param>
	public IEnumerator PrepareGameData(Action<bool> callback)
	{
		// Data that is already Ready skips the load and goes straight to the callback with true.
		if (status != DataStatus.Ready)
		{
			IEnumerator result = null;
			try
			{
				result = LoadAllGameData();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				status = DataStatus.NotReady;
			}
			// Yielding the nested enumerator makes Unity run the whole load before the callback
			// below. If dataLoader was null the load does nothing, status stays unchanged and the
			// callback gets false.
			yield return result;
		}

		if (callback != null)
		{
			bool isReady = status == DataStatus.Ready;
			callback(isReady);
		}
		yield return null;
	}

	/// <summary>
	/// Loads all Static game data from the server and then caches it for future use until the game shuts down.
	/// </summary>
	/// <returns>The all game data.</returns>
	private IEnumerator LoadAllGameData()
	{
		if (dataLoader != null)
		{
			yield return dataLoader.InitializeAssetBundles();
			var tasks = new List<IEnumerator>();
			// AddTask queues one loader enumerator per table, and the loop below runs them in this
			// order.
			AddTask<versionConfig>(tasks, this.versionConfig);
			AddTask<unitData>(tasks, units);
			AddTask<attackData>(tasks, weapons);
			AddTask<damageData>(tasks, attacks);
			AddTask<healData>(tasks, heals);
			AddTask<StatModData>(tasks, statMods);
			AddTask<CommanderData>(tasks, commanderData);
			AddTask<cardUpgradeMatrix>(tasks, cardUpgradeMatrices);
			AddTask<playerLevelConfig>(tasks, playerLevelConfigs);
			AddTask<arenaData>(tasks, arenaDataList);
			AddTask<multiplayerBotData>(tasks, this.multiplayerBotData);
			AddTask<missionData>(tasks, this.missionData);
			AddTask<cardStore>(tasks, cardStoreData);
			AddTask<boxStore>(tasks, boxStoreData);
			AddTask<storeScheduleConfig>(tasks, storeScheduleConfigData);
			AddTask<currencyBundleData>(tasks, currencyBundles);
			AddTask<softCurrencyBundleData>(tasks, softCurrencyBundles);
			AddTask<luckyBoxData>(tasks, luckyBoxes);
			AddTask<boxTypeData>(tasks, boxTypes);
			AddTask<GlobalVariables>(tasks, globalVariables);
			AddTask<globalNews>(tasks, globalNewsList);
			AddTask<StringTable>(tasks, stringTable);
			AddTask<SeasonConfig>(tasks, seasonConfig);
			AddTask<rewardData>(tasks, rewardDataList);
			AddTask<achievementData>(tasks, achievementDataList);
			AddTask<ChallengeEventData>(tasks, challengeEventList);
			AddTask<specialOfferData>(tasks, specialOfferList);
			foreach (var task in tasks)
			{
				yield return task;
			}

			//we are done downloading all of our data
			status = DataStatus.Downloaded;

			//Build our dictionary assets
			TurnListIntoDictioanry(statMods, out statModsDictionary);
			TurnListIntoDictioanry(this.units, out unitsDictionary);
			TurnListIntoDictioanry(weapons, out weaponsDictionary);
			TurnListIntoDictioanry(attacks, out attacksDictionary);
			TurnListIntoDictioanry(heals, out healsDictionary);
			TurnListIntoDictioanry(commanderData, out commanderDataDictionary);
			TurnListIntoDictioanry(luckyBoxes, out luckyBoxDictionary);
			TurnListIntoDictioanry(rewardDataList, out rewardDictionary);
			TurnListIntoDictioanry(globalVariables, out globalVariableDictionary.dictionary);
			TurnListIntoDictioanry(multiplayerBotData, out multiplayerBotDataDictionary);
			TurnListIntoDictioanry(missionData, out missionDataDictionary);
			TurnListIntoDictioanry(stringTable, out stringDictionary);
			TurnListIntoDictioanry(achievementDataList, out achievementDictionary);
			TurnListIntoDictioanry(challengeEventList, out challengeEventDataDictionary);
			TurnListIntoDictioanry(specialOfferList, out specialOfferDataDictionary);

			// Filled only after attacksDictionary and healsDictionary exist, so it holds both
			// kinds of weapon effect under their unique IDs.
			weaponEffectsDictionary = new Dictionary<string, weaponEffectData>();
			foreach (KeyValuePair<string, damageData> data in attacksDictionary)
			{
				weaponEffectsDictionary.Add(data.Key, data.Value);
			}

			foreach (KeyValuePair<string, healData> data in healsDictionary)
			{
				weaponEffectsDictionary.Add(data.Key, data.Value);
			}

			// Merge campaign bots and multiplayer bots together for easier access
			allBotDataDictionary = new Dictionary<string, multiplayerBotData>();
			foreach (KeyValuePair<string, multiplayerBotData> data in multiplayerBotDataDictionary)
			{
				allBotDataDictionary.Add (data.Key, data.Value);
            }
            foreach (KeyValuePair<string, missionData> data in missionDataDictionary)
            {
                allBotDataDictionary.Add(data.Key, data.Value);
            }

			// Add throws if two arenas share an Arena number.
			arenaDataDictionary = new Dictionary<int, arenaData>();
			foreach( arenaData arena in arenaDataList)
			{
				arenaDataDictionary.Add( arena.Arena, arena);
			}
			// Reads cardUpgradeMatrices, so it must run after the tables have loaded.
			PrepareUpgradeMatrix();

			// With the loader cleared, a later LoadAllGameData call does nothing, and the loaded
			// data stays cached for the session.
			dataLoader = null;

			status = DataStatus.Ready;
			// The backend object is enabled only here, after every table and index exists.
			onlineServices.gameObject.SetActive(true);

			//Notify that we are finished!
			OnDataReady?.Invoke();
		}

		yield return null;
	}

	/// <summary>
	/// Builds a case-insensitive index by uniqueID. A duplicate ID, including one that differs only
	/// in case, is logged and skipped, so the first entry in list order is kept. Example: IDs
	/// "Archer" then "archer" leave only the first.
	/// </summary>
	private void TurnListIntoDictioanry<T>(List<T> list, out Dictionary<string, T> dictionary) where T : IUniqueId
	{
		dictionary = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
		foreach (T data in list)
		{
			try
			{
				dictionary.Add(data.uniqueID, data);
			}
			catch (Exception e)
			{
				Debug.LogErrorFormat("[SSLog] TurnListIntoDictioanry has exceptions - "
					+ "key : {0}, {1}", data.uniqueID, e.Message);
			}
		}
	}

	/// <summary>
	/// Tuple keys use default string equality, which is case-sensitive, unlike the indexes built
	/// above. A repeated (uniqueID, category) pair is logged and the first one is kept.
	/// </summary>
	private void GenerateStringDB()
	{
		stringDB = new Dictionary<Tuple<string, string>, StringTable>();
		foreach (StringTable data in stringTable)
		{
			Tuple<string, string> key = new Tuple<string, string>(data.uniqueID, data.category);
			try
			{
				stringDB.Add(key, data);
			}
			catch (Exception e)
			{
				Debug.LogErrorFormat("[SSLog] GenerateStringDB has exceptions - "
					+ "key : {0}, {1}", data.uniqueID, e.Message);
			}
		}
	}

	/// <summary>
	/// The file name is whatever typeof(T).ToString() returns, the type's full name, so renaming a
	/// data type or moving it into a namespace changes which file is read. dataLoader must be set.
	/// </summary>
	private void AddTask<T>(List<IEnumerator> tasks, List<T> container) where T : new()
	{
		string typeOfT = typeof(T).ToString();
		tasks.Add(dataLoader.LoadAssetBundleJSONFile<T>(typeOfT, container));
	}

	/// <summary>
	/// Prepares the upgrade matrix.
	/// </summary>
	private void PrepareUpgradeMatrix()
	{
		upgrades = new UpgradeData[4];
		UpgradeData common = new UpgradeData();
		UpgradeData rare = new UpgradeData();
		UpgradeData epic = new UpgradeData();
		UpgradeData special = new UpgradeData();

		int max = cardUpgradeMatrices.Count;

		for (int i = 0; i < max; i++)
		{
			UpgradeCostData tempUpgradeCost = new UpgradeCostData();

			tempUpgradeCost.cardCost = cardUpgradeMatrices[i].common_Amount;
			tempUpgradeCost.scCost = cardUpgradeMatrices[i].common_Gold;
			tempUpgradeCost.xpReward = cardUpgradeMatrices[i].common_XP;
			if (cardUpgradeMatrices[i].common_Amount > 0)
			{
				common.upgradeCosts.Add(tempUpgradeCost);
			}

			tempUpgradeCost = new UpgradeCostData();

			tempUpgradeCost.cardCost = cardUpgradeMatrices[i].rare_Amount;
			tempUpgradeCost.scCost = cardUpgradeMatrices[i].rare_Gold;
			tempUpgradeCost.xpReward = cardUpgradeMatrices[i].rare_XP;
			if (cardUpgradeMatrices[i].rare_Amount > 0)
			{
				rare.upgradeCosts.Add(tempUpgradeCost);
			}

			tempUpgradeCost = new UpgradeCostData();

			tempUpgradeCost.cardCost = cardUpgradeMatrices[i].epic_Amount;
			tempUpgradeCost.scCost = cardUpgradeMatrices[i].epic_Gold;
			tempUpgradeCost.xpReward = cardUpgradeMatrices[i].epic_XP;
			if (cardUpgradeMatrices[i].epic_Amount > 0)
			{
				epic.upgradeCosts.Add(tempUpgradeCost);
			}

			tempUpgradeCost = new UpgradeCostData();

			tempUpgradeCost.cardCost = cardUpgradeMatrices[i].special_Amount;
			tempUpgradeCost.scCost = cardUpgradeMatrices[i].special_Gold;
			tempUpgradeCost.xpReward = cardUpgradeMatrices[i].special_XP;
			if (cardUpgradeMatrices[i].special_Amount > 0)
			{
				special.upgradeCosts.Add(tempUpgradeCost);
			}
		}

		common.MaxLevel = common.upgradeCosts.Count;
		rare.MaxLevel	= rare.upgradeCosts.Count;
		epic.MaxLevel	= epic.upgradeCosts.Count;
		special.MaxLevel= special.upgradeCosts.Count;

		// The slot order must match unit rarity values, because GetUpgradeInfo indexes upgrades by
		// rarity.
		upgrades[0] = common;
		upgrades[1] = rare;
		upgrades[2] = epic;
		upgrades[3] = special;
    }

    /// <summary>
    /// Ensures that our trophy count is represented by appropriate arena level
    /// </summary>
    public int getArenaLevel()
    {
        // Recomputes the arena from trophies before returning it, so the call may raise OnNewArena
        // and save the profile.
        updateArenaLevel();
        var ret = this.playerProfile.arenaLevel;
        return ret;
    }

	/// <summary>
	/// Finds the list index of the current arena, or 0 if none matches. It moves up one entry when
	/// trophies reach that arena's GoUp or arenaLevel is 0, or down one when trophies fall below
	/// GoDown, and recurses after each move. Each move also saves the profile to the server.
	/// Example: first two entries with GoUp 100 and 300, player at the first with 350 trophies: it
	/// moves up, recurses, and moves up again from the second.
	/// </summary>
	public void updateArenaLevel()
	{
		int arena = 0;

		for (int i = 0; i < arenaDataList.Count; i++)
		{
			if (arenaDataList[i].Arena == this.playerProfile.arenaLevel)
			{
				arena = i;
				break;
			}
		}
		if (this.playerProfile.trophies >= arenaDataList[arena].GoUp || this.playerProfile.arenaLevel == 0)
		{
			//moved up a level, so fix trophy count
			arena++;
			this.playerProfile.arenaLevel = arenaDataList[arena].Arena;
			// A rise fires OnNewArena only when the new arena beats the best one recorded in the
			// achievement data; a drop always fires it with false.
			int previousBest = AchievementDataCollectorHandler.Instance.GetValueForEntry<int>(AchievementDataCollectorHandler.ElementType.HighestArena.ToString());
			if (this.playerProfile.arenaLevel > previousBest)
			{
				OnNewArena(this.playerProfile.arenaLevel, true);
			}
			this.updateArenaLevel();
			AchievementDataCollectorHandler.Instance.SetToHighestValue(AchievementDataCollectorHandler.ElementType.HighestArena.ToString(), this.playerProfile.arenaLevel);
			this.arenaRankedUp = true;
			SaveProfileToServer((bool updated) => {
				AchievementDataCollectorHandler.Instance.UpdateBackendWithCollectedData();
			});
		}
		// Uses the index as it stands after any move up above, comparing trophies with that
		// arena's GoDown.
		if (this.playerProfile.trophies < arenaDataList[arena].GoDown)
		{
			//moved down a level, so fix trophy count
			arena--;
			this.playerProfile.arenaLevel = arenaDataList[arena].Arena;
			OnNewArena(this.playerProfile.arenaLevel, false);
			this.updateArenaLevel();
			SaveProfileToServer((bool updated) => {
			});
		}
	}
	//utility functions
	public UpgradeInformation GetUpgradeInfo(string id, int level = -1)
	{
		UpgradeInformation upg;
		upg = new UpgradeInformation();

		upg.unit = instance.unitsDictionary[id];

		if (playerProfile.cardCollection.ContainsKey(id))
		{
			upg.cardInfo = instance.playerProfile.cardCollection[id];
		}
		else
		{
			return null;
		}

		if (upg.unit.rarity >= 0)
		{
			int trueLevel = (level == -1) ? upg.cardInfo.level : level;

			if (trueLevel < instance.upgrades[upg.unit.rarity].upgradeCosts.Count)
			{
					upg.upgInfo = instance.upgrades[upg.unit.rarity].upgradeCosts[trueLevel];
			}
		}
		else
		{
			upg = null;
		}

		return upg;
	}

	/// <summary>
	/// Returns the first config, in list order, with xpBase &lt;= xp &lt; xpNext. If none matches,
	/// it returns the one with the highest xpBase, treating xp beyond the table as max level.
	/// Example: configs 0–100 and 100–250 give the second for 120 xp and also for 400 xp. With no
	/// configs it returns null.
	/// </summary>
	public playerLevelConfig GetPlayerLevelInfo()
	{
		int xp = playerProfile.xp;

		playerLevelConfig playerLevelInfo = null;
		playerLevelConfig highestLevelInfo = null;

		foreach (playerLevelConfig level in playerLevelConfigs)
		{
			if (xp >= level.xpBase && xp < level.xpNext)
			{
				playerLevelInfo = level;
				break;
			}
			// The highest is tracked only among configs checked before a match, which matters only
			// when no match is found.
			if (highestLevelInfo == null || highestLevelInfo.xpBase < level.xpBase)
			{
				highestLevelInfo = level;
			}
		}

		if (playerLevelInfo == null)
		{
			playerLevelInfo = highestLevelInfo;
		}
		return playerLevelInfo;
	}

	/// <summary>
	/// Runs the same search as GetPlayerLevelInfo for any xp value and returns just the level
	/// number.
	/// </summary>
	public int GetLevelForXP(int xp)
	{
		playerLevelConfig playerLevelInfo = null;
		playerLevelConfig highestLevelInfo = null;
		foreach (playerLevelConfig level in playerLevelConfigs)
		{
			if (xp >= level.xpBase && xp < level.xpNext)
			{
				playerLevelInfo = level;
				break;
			}
			if (highestLevelInfo == null || highestLevelInfo.xpBase < level.xpBase)
			{
				highestLevelInfo = level;
			}
		}

		if (playerLevelInfo == null)
		{
			playerLevelInfo = highestLevelInfo;
		}
		return playerLevelInfo.playerLevel;
	}

	/// <summary>
	/// Returns one more than the level's xpBase, or 0 for an unknown level. Example: level 3 with
	/// xpBase 250 gives 251.
	/// </summary>
	public int GetXPForLevel(int level)
	{
		int XP = 0;
		for (int i = 0; i < playerLevelConfigs.Count; i++)
		{
			if (level == playerLevelConfigs[i].playerLevel)
			{
				XP = playerLevelConfigs[i].xpBase + 1;
				break;
			}
		}
		return XP;
	}

	[Obsolete("Use StringUtility.GetMissionName instead.")]
	public LocalisationEntry GetMissionName(string id)
	{
		var textName = "LocalisationEntries/Missions/" + id + "_name";

		return findLocalisation(textName);
	}
	/// <summary>
	/// Never returns null: a missing resource is logged and replaced by a new empty entry created
	/// at runtime.
	/// </summary>
	private LocalisationEntry findLocalisation(string searchString)
	{
		LocalisationEntry returnValue = Resources.Load<LocalisationEntry>(searchString);
		if (returnValue == null)
		{
			UnityEngine.Debug.LogWarning("COULD NOT FIND LOCALISATION FOR : " + searchString);
			returnValue = ScriptableObject.CreateInstance<LocalisationEntry>();
			LocalisationEntryDataHolder dh = new LocalisationEntryDataHolder();
			returnValue.Init(dh);
		}
		return returnValue;
	}

	#region AchievementStuff
	/// <summary>
	/// Disabled achievements are left out; the callback runs synchronously before this method
	/// returns.
	/// </summary>
	public void RequestAchievementData(Action<List<AchievementInfo>> callback)
	{
		List<AchievementInfo> achiementInfos = new List<AchievementInfo>();
		foreach (achievementData achievement in this.achievementDataList)
		{
			//Trying to see if we should report this thing or not...
			if (achievement.enabled == false)
			{
				continue; //skip this element, because we won't care about it
			}

			//else it is good
			AchievementInfo achInfo = AchievementDataCollectorHandler.Instance.GetAchievementInfoForElement(achievement);

			achiementInfos.Add(achInfo);
		}
		callback(achiementInfos);
	}
	#endregion

	/// <summary>
	/// This and the clan methods below pass straight to the backend; results arrive only through
	/// the callbacks.
	/// </summary>
	public void SendGiftRequest(string itemID, Action<bool> callback)
	{
		onlineServices.SendClanGiftRequest(itemID, callback);
	}
	public void SendCardToClanMember(string receiverID, string itemID, Action<bool, string> callback)
	{
		onlineServices.SendCardToClanMember(receiverID, itemID, callback);
	}

	public void RequestGlobalClanLeaderboard(Action<bool, List<ClanData>> callback)
	{
		onlineServices.RequestGlobalClanLeaderboard(callback);
	}
	public void EditClanInfo(ClanData data, Action<bool> callback)
	{
		onlineServices.EditClanInfo(data, callback);
	}
}
#endregion
#region SPLIT_BASE_PROFILE_SAVING_METHOD
public partial class GlobalAppData : MonoBehaviour
{
    /// <summary>
    /// Edits the active hand and saves at once with no callback; activeDeckIndex must be a valid
    /// index into hands.
    /// </summary>
    public void ChangeSelectedSpecialUnit(string unitID)
    {
        playerProfile.hands[activeDeckIndex].specialUnitID = unitID;
        SaveProfileToServer();
    }

    public void ChangePlayerGeneral(string newGeneralID)
    {
        playerProfile.hands[activeDeckIndex].generalID = newGeneralID;
        SaveProfileToServer();
    }

    public void SavePlayerHand()
    {
        SaveProfileToServer();
    }

    /// <summary>
    /// A screen overlay stays up from here until SaveProfileCallback runs; a null UIManager skips
    /// the overlay but not the save.
    /// </summary>
    public void SaveProfileToServer(Action<bool> callback=null )
    {
        saveProfileCallback = callback;

		if (UIManager.instance != null)
		{
			UIManager.instance.ToggleScreenOverlay(true);
		}
        onlineServices.UpdateUserData(playerProfile, SaveProfileCallback);
    }

    /// <summary>
    /// Hides the overlay and forwards the result whether the save succeeded or failed.
    /// </summary>
    void SaveProfileCallback(bool bSuccess)
    {
        if (bSuccess)
        {

            Debug.Log("SAVE SUCCESS");
        }
        else
        {
            Debug.LogWarning("FAILED TO UPDATE PROFILE");
        }

		if (UIManager.instance != null)
		{
			UIManager.instance.ToggleScreenOverlay(false);
		}

		if (saveProfileCallback != null)
		{
			saveProfileCallback(bSuccess);
		}
    }


    #region Time Control Methods
    #region Notes:
    /* 
     First step should be to call DownloadServerTime, this will setup a 
     datetime minus server time and local time object, which may prevent
     players from cheating by setting their time back. After this is 
     setup you can call functions like GetRemainingDayTime, which will
     give you a datetime object and let you pull the time remaining for
     the day. It will reset at midnight server time.
    */

    #endregion

    public void DownloadServerTime()
    {
        onlineServices.CallCloudCode("CC_GetServerTime", null, GetServerTimeCallback);
    }

    /// <summary>
    /// Server time arrives in milliseconds and is cut to whole seconds. ServerTimeDifference is
    /// measured against DateTime.Now counted from the UTC epoch, so it absorbs the device's
    /// time-zone offset; LocalTimeDifference uses DateTime.UtcNow and holds only clock drift.
    /// Example: a device two hours ahead of UTC with an accurate clock gives ServerTimeDifference
    /// about -7200 and LocalTimeDifference about 0.
    /// </summary>
    void GetServerTimeCallback(CloudCodeResult result)
    {
        double serverTime = (double)result.response["timeStamp"];

        //Since our unix epoch time is returned in miliseconds, we should convert it to seconds
        long serverTimestamp = (long)serverTime / 1000;

        DateTime unixDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        long currentEpochUnixTimestampSeconds = (Int32)(DateTime.Now - unixDateTime).TotalSeconds;

        //Here is the difference between the server, and the current local time in seconds
        ServerTimeDifference = (int)(serverTimestamp - currentEpochUnixTimestampSeconds);

        long currentUtcDateTime = (Int32)(DateTime.UtcNow - unixDateTime).TotalSeconds;

        LocalTimeDifference = (int)(serverTimestamp - currentUtcDateTime);
    }


    /// <summary>
    /// The hard-currency spend is recorded as soon as the call is sent, before its result is known.
    /// </summary>
    public void ResetLootTimer( int cost, Action<CloudCodeResult> callback)
    {
        Dictionary<string, string> dt = new Dictionary<string, string>();
        dt.Add("costHC", cost.ToString());

        onlineServices.CallCloudCode("CC_ResetLootTimer", dt, callback);

        GetBackendManager().SendTransactionData("hc", cost, "ResetLootBox", 0);
    }

    public void PurchaseCurrencyBundlePack( string bundleID, Action<CloudCodeResult> callback)
    {
        Dictionary<string, string> dt = new Dictionary<string, string>();
        dt.Add("bundleID", bundleID);

        onlineServices.CallCloudCode("CC_PurchaseSCBundle", dt, callback);
    }

    /// <summary>
    /// Gets the current local time, buyt takes into consideration the server difference
    /// </summary>
    /// <returns>DateTime object containing our current time</returns>
    public DateTime GetCorrectedLocalTime()
    {
        // Device local time shifted by the device's drift from server UTC; equal to DateTime.Now
        // until DownloadServerTime answers.
        DateTime currentTime = DateTime.Now;
        currentTime = currentTime.AddSeconds(LocalTimeDifference);
        return currentTime;
    }

    /// <summary>
    /// Gets the current local time, buyt takes into consideration the server difference
    /// </summary>
    /// <returns>DateTime object containing our current time</returns>
    public DateTime GetServerTime()
    {
        // Shifting by ServerTimeDifference also cancels the time-zone offset, giving the server's
        // UTC time as a DateTime; see GetServerTimeCallback.
        DateTime currentTime = DateTime.Now;
        currentTime = currentTime.AddSeconds(ServerTimeDifference);
        return currentTime;
    }

    /// <summary>
    /// Gets the remaining day time as a DateTime object
    /// </summary>
    /// <returns>A DateTime object containing the remaining hours,
    /// minutes, and seconds until the beginning of the next day.</returns>
    public DateTime GetRemainingDayTime()
    {
        // Time left until midnight of the corrected local time, held as a time of day on
        // default(DateTime). Example: at 22:30:15 it gives 1 h, 29 min, 45 s. At second 0 the 60
        // added seconds roll into the minute, so 23:59:00 gives 00:01:00.
        DateTime currentTime = GetCorrectedLocalTime();

        DateTime newTime = new DateTime();
        newTime = newTime.AddHours(23 - currentTime.Hour);
        newTime = newTime.AddMinutes(59 - currentTime.Minute);
        newTime = newTime.AddSeconds(60 - currentTime.Second);

        return newTime;        
    }

    /// <summary>
    /// Gets a string representation of the remaining day time
    /// </summary>
    /// <returns>A string representation of the remaining day time
    /// in a "00H 00M 00S" format</returns>
    public string GetRemainingDayTimeString()
    {
        // Formats only the hours, minutes and seconds of that value, e.g. "01H 29M 45S".
        DateTime remainingTime = GetRemainingDayTime();
        return remainingTime.Hour.ToString("00") + "H " +
            remainingTime.Minute.ToString("00") + "M " +
            remainingTime.Second.ToString("00") + "S";
    }

    /// <summary>
    /// Gets the remaining hours of the day
    /// </summary>
    /// <returns>An into tht rappresents the number of hours left in the current day</returns>
    public int GetRemainingDayTimeHour()
    {
        // Whole hours left, so 0 throughout the final hour.
        return GetRemainingDayTime().Hour;
    }


    #endregion
    #region Fake no fresh flush stuff....
    /// <summary>
    /// freeImage selects the sprite named with the "_item" suffix in the same UnitIcons folder.
    /// </summary>
    public Sprite GetUnitIcon(string id, bool freeImage = false)
    {
        if (freeImage)
        {
            return GetIconAtFolder("UnitIcons", id + "_item");
        }
        else
        {
            return GetIconAtFolder("UnitIcons", id);
        }
    }

    /// <summary>
    /// Loads folder/id from Resources; Resources.Load returns null when no such sprite exists.
    /// </summary>
    public Sprite GetIconAtFolder(string folder, string id)
    {
        return Resources.Load<Sprite>(folder + "/" + id);
    }
    #endregion
    #region Ladder
    /// <summary>
    /// Requests the leaderboard data from the backend
    /// </summary>
    public void RequestLadderData(Action<bool, LadderInfo> callback)
    {
		// The overlay is hidden on both outcomes, and a null ladderInfo reports failure with no
		// data. UIManager.instance must exist.
		UIManager.instance.ToggleScreenOverlay(true);
		onlineServices.GetLeaderboard(false, (LadderInfo ladderInfo) =>
        {
            if (ladderInfo != null)
            {
				UIManager.instance.ToggleScreenOverlay(false);
				if (callback != null)
                {
                    callback(true, ladderInfo);
                }
            }
            else
            {
				UIManager.instance.ToggleScreenOverlay(false);
				if (callback != null)
                {
                    callback(false, null);
                }
            }
        });
    }
    #endregion
    #region News
    /// <summary>
    /// The backend fills the list synchronously through the out parameter, so the overlay is shown
    /// and hidden within this call and the callback runs before it returns.
    /// </summary>
    public void RequestNewsData(Action<bool, List<NewsItem>> callback)
    {
		UIManager.instance.ToggleScreenOverlay(true);
        List<NewsItem> newsArticles = new List<NewsItem>();
        if (onlineServices.RequestNews(out newsArticles))
        {
			UIManager.instance.ToggleScreenOverlay(false);
			if (callback != null)
            {
                callback(true, newsArticles);
            }
        }
        else
        {
			UIManager.instance.ToggleScreenOverlay(false);
			if (callback != null)
            {
                callback(false, newsArticles);
            }
        }
    }
    #endregion
    #region LuckyBox
    /// <summary>
    /// Gets the Lucky Box State of profile
    /// </summary>
    /// <param name="callback">Callback</param>
    public void RequestLuckyBoxStatusData(Action<bool, LuckyBox.LuckyBoxStatus> callback)
    {
        // On failure the previously stored luckyBoxStatus is passed on with false, so callers may
        // get an older or null status.
        onlineServices.GetLuckyBoxStatus((LuckyBox.LuckyBoxStatus result) =>
        {
            if (result != null)
            {
                luckyBoxStatus = result;
            }
            callback(result != null, luckyBoxStatus);
        });
    }
    #endregion
    #region Store
    public void RequestStoreData(Action<bool, StoreData> callback)
    {
        onlineServices.RequestStoreData(callback);
    }

    /// <summary>
    /// Passing amount &gt; 1 tells the purchase call whether more than one card is bought.
    /// </summary>
    public void PurchaseStoreCards(StoreCardData card, Action<bool, StoreData> callback, int amount)
    {
        // The store status is updated after a successful purchase, and the caller receives the
        // purchase result, not whether the store update worked.
        onlineServices.PurchaseStoreCard(card, amount > 1, delegate (bool success, StoreData storeData)
        {
            if (!success)
            {
                callback(false, storeData);
                return;
            }
            // StoreStatus.Current takes whatever status this update returns, whether or not
            // storeUpdated is true.
            onlineServices.UpdateStoreStatus(card.id, amount, delegate (bool storeUpdated, StoreStatus storeStatus)
            {
                StoreStatus.Current = storeStatus;
                callback(success, storeData);
            });
        });
    }

    /// <summary>
    /// Opens the crate as a Store lucky box in slot 0 at crate.cost. On success the result is
    /// tagged with the crate ID and slot type and the hard-currency spend is recorded; a null
    /// result is passed on unchanged.
    /// </summary>
    public void PurchaseStoreCrate(StoreCrateData crate, Action<luckyBoxInfo> callback)
    {
        LuckyBoxProvider.Instance.OpenLuckyBox(onlineServices, LuckyBox.SlotType.Store, crate.id, 0, crate.cost, (luckyBoxInfo lbData) =>
        {
            if (lbData != null)
            {
                lbData.luckyBoxID = crate.id;
                lbData.slotType = LuckyBox.SlotType.Store;
                GetBackendManager().SendTransactionData("hc", crate.cost, crate.id, 0);
            }
            callback(lbData);
        });

    }

    #endregion
    #region Clan
    public void CreateClan( ClanData data, Action<bool> callback)
    {
        onlineServices.CreateClan(data, callback);
    }

    public void RequestClansToJoin( Action<List<ClanData>> callback )
    {
        onlineServices.RequestClansToJoin(callback);
    }

    public void JoinClan(string clanID, Action<bool> callback)
    {
        onlineServices.JoinClan(clanID, callback);
    }

    /// <summary>
    /// PlayerClanInfo is replaced only when data arrives; on failure the old value stays and the
    /// callback receives null.
    /// </summary>
    public void RequestPlayerClanInfo( Action<ClanData> callback)
    {
        onlineServices.GetMyClanInfo( (ClanData clanData) =>
        {
			if(clanData != null)
			{
				this.PlayerClanInfo = new ClanInfo();
				PlayerClanInfo.ClanName = clanData.clanName;
				PlayerClanInfo.ClanEmblemId = clanData.emblemID;
			}

            callback(clanData);

        });
    }

    public void LeaveClan( Action<bool> callback)
    {
        onlineServices.LeaveClan(callback);
    }

    public void RequestClanLeaderboard(Action<List<LadderEntry>> callback, string clanID)
    {
        onlineServices.RequestClanLeaderboard(callback, clanID);
    }

    public void RequestClanNewsItems(Action<List<NewsItem>> callback)
    {
        onlineServices.RequestClanNewsItems(callback);
    }

    public void PostMessageToclan(string message, Action<bool> callback)
    {
        onlineServices.PostMessageToClan(message, callback);
    }
    #endregion
    #region Campaign
    /// <summary>
    /// Returns a new list of the missions that match both arena and difficulty, in missionData
    /// order, and an empty list when none match.
    /// </summary>
    public List<missionData> RequestCampaignMission(int arenaLevel, int difficulty)
    {
        List<missionData> mission = new List<missionData>();
        List<missionData> data = this.missionData.FindAll(x => x.arena == arenaLevel && x.difficulty == difficulty);
        mission.AddRange(data);

        return mission;
    }

    /// <summary>
    /// Best stored points for the mission, or 0 when there is no record or no stats at all.
    /// </summary>
    public int GetCurrentCampaignProgress(string missionId)
    {
        if (this.playerProfile.campaignMissionStats == null) { return 0; }

        if (this.playerProfile.campaignMissionStats.ContainsKey(missionId))
        {
            return this.playerProfile.campaignMissionStats[missionId];
        }
        return 0;
    }

    /// <summary>
    /// Zero points change nothing and skip the backend. Otherwise the profile keeps the higher of
    /// the old and new points, so a worse replay never lowers progress; example: stored 3 and new 2
    /// leave 3. The local profile changes before the backend call, and a backend failure is only
    /// logged. missionDataDictionary throws for an unknown missionId.
    /// </summary>
    public IEnumerator UpdatePlayerCampaignProgress(string missionId, int points)
    {
        if (points == 0)
        {
            yield return 0;
            yield break;
        }

        if (this.playerProfile.campaignMissionStats == null)
        {
            this.playerProfile.campaignMissionStats = new Dictionary<string, int>();
        }

        if (this.playerProfile.campaignMissionStats.ContainsKey(missionId))
        {
            this.playerProfile.campaignMissionStats[missionId] = System.Math.Max(this.playerProfile.campaignMissionStats[missionId], points);
        }
        else
        {
            this.playerProfile.campaignMissionStats.Add(missionId, points);
        }

        missionData data = missionDataDictionary[missionId];
        if (!string.IsNullOrEmpty(data.unlockHero))
        {
            //Add to CommanderCollection
            if (this.playerProfile.CommanderCollection == null)
            {
                this.playerProfile.CommanderCollection = new List<string>();
            }

            // Only the first unlock sets NewCommanderId, so later wins do not announce the hero
            // again.
            if (!this.playerProfile.CommanderCollection.Contains(data.unlockHero))
            {
                //first time unlock
                this.playerProfile.NewCommanderId = data.unlockHero;
                this.playerProfile.CommanderCollection.Add(data.unlockHero);
            }
        }

        bool done = false;
        BackendManager.Instance.UpdateCampaignProgress(missionId, points, () =>
        {
            done = true;
        }, () =>
        {
            Debug.LogError("Unable to update campaign progress!");
            done = true;
        });

        // The coroutine waits until the backend answers, with success or failure.
        yield return new WaitUntil(() =>
        {
            bool bTrue = true;
            return done == bTrue;
        });
        yield return 0;
    }
    #endregion
    #region Battle Chest
    /// <summary>
    /// Button action for the Recharge Battle Chest toggle in the Chest transition screen
    /// </summary>
    /// <param name="callback">Boolean status callback once prompt for transaction is worked through.</param>
    public void RechargeBattleChestCounter(Action<bool> callback)
    {
        onlineServices.RechargeBattleChestCounter(callback);
    }

    #endregion
    /// <summary>
    /// Maps a reward type to its icon and localized name. "lb" checks for a missing box and then
    /// leaves both empty, while "plb" indexes directly and throws KeyNotFoundException for an
    /// unknown ID. "xp" looks up its name without the "_name" suffix. Any other type returns a null
    /// icon and an empty name.
    /// </summary>
    public RewardUIConfig getIconAndNameForReward(rewardData reward)
    {
        RewardUIConfig returnData = new RewardUIConfig();
        Sprite icon = null;
        string name = string.Empty;

        switch( reward.type)
        {
            case "lb":
                luckyBoxData lbd = luckyBoxDictionary.GetValueOrNull( reward.itemID);
                if (lbd != null)
                {
                    name = StringUtility.GetLocalizedString(lbd.name + "_name");
                    icon = GetUnitIcon(lbd.name); ;
                }
            break;

            case "plb":
                luckyBoxData plbd = luckyBoxDictionary[reward.itemID];
                name = StringUtility.GetLocalizedString(plbd.name + "_name");
                icon = GetUnitIcon(plbd.name); ;
                break;

            case "sc":
                icon = GetIconAtFolder("UI", "ui_coin_icon");
                name = StringUtility.GetLocalizedString(reward.type + "_name");
                break;

            case "hc":
                icon = GetIconAtFolder("UI", "ui_gem_icon");
                name = StringUtility.GetLocalizedString(reward.type + "_name");
                break;

            case "xp":
                icon = GetIconAtFolder("UI", "ui_xp_icon");
                name = StringUtility.GetLocalizedString(reward.type);
                break;

            case "card":
                icon = GetUnitIcon(reward.itemID);
                name = StringUtility.GetLocalizedString(reward.itemID + "_name");
                break;
        }

        returnData.icon = icon;
        returnData.name = name;

        return returnData;
    }
}
#endregion
#endregion
