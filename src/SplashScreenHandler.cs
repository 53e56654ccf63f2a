/*
 * Runs the splash screen startup: it scales down very tall screens, starts game data loading,
 * shows the version and saved player ID, and logs in once data has loaded. After a successful
 * login and a short wait it loads the next scene as soon as both the player profile and game data
 * are ready, subscribing to their events if either is still pending. A critical error popup stops
 * the move to the next scene. The scene is the main menu, or the tutorial mission or tutorial menu
 * for players who have not finished the tutorial.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

// ----------------------------------------------
// SplashScreenHandler
// ----------------------------------------------

public class SplashScreenHandler : MonoBehaviour
{
	[SerializeField] Animator animator;
	[SerializeField] Text gameVersionTF;
	[SerializeField] Text playerIDTF;
	[SerializeField] SystemPopup popupWindow;

	

	bool ready = false;
	bool sucess = false;

	/// <summary>
	/// Seconds between the "finish" animation trigger and the scene check, editable in the
	/// Inspector.
	/// </summary>
	public float WaitTimeBeforeLoadingGame = 2f;
	bool HasCriticalError { get; set; }
	
	void Awake()
	{
	}

	void Start()
	{
		LogUtil.Info("[SSLog] SplashScreen.Start");
		AdjustResolution();
		StartCoroutine(HandleLogin());
	}

	IEnumerator HandleLogin() {
		StartCoroutine(GlobalAppData.instance.PrepareGameData(OnDataReady));
		gameVersionTF.gameObject.SetActive(true);
		gameVersionTF.text = "Version: " + GameVersion.GetGameVersionString();
		string id = PlayerPrefs.GetString("playerID");
		if (!string.IsNullOrEmpty(id)) {
			playerIDTF.text = "ID: " + id;
			playerIDTF.gameObject.SetActive(true);
		} else {
			playerIDTF.gameObject.SetActive(false);
		}
		// ready becomes true only through setReady, and sucess is set by OnDataReady.
		yield return new WaitUntil(() => { return ready && sucess; });
	}

	// ----------------------------------------------
	// Error Popup
	// ----------------------------------------------
	public void ShowCriticalErrorPopup(string strHeader, string strMessage)
	{
		// The error flag is set only when a popup window is assigned.
		if (popupWindow) {
			popupWindow.ShowPopup(true, strHeader, strMessage, null, null);
			HasCriticalError = true;
		}
	}

	private void DisableLog() {
		ILogger logger = Debug.logger;
		logger.filterLogType = LogType.Assert;
	}

	public void setReady() {
		this.ready = true;
	}
	
	/// <summary>
	/// Callback from PrepareGameData; the this == null test relies on Unity's overloaded equality,
	/// which is true for a destroyed object.
	/// </summary>
	void OnDataReady(bool bSuccess) {
		// Do not call back if this object is already destroyed
		if(this == null)
			return;

		// A missing connection raises the error popup, but the load result is still handled below.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			string errorHeader = StringUtility.GetLocalizedString("Err_header");
			if (string.IsNullOrEmpty(errorHeader))
				errorHeader = "Error";

			string errorMessage = StringUtility.GetLocalizedString("Err_noConnection");
			if (string.IsNullOrEmpty(errorMessage))
				errorMessage = "Unable to contact server. You need to have an internet connection. Retry?";

			ShowCriticalErrorPopup(errorHeader, errorMessage);

		}
		sucess = bSuccess;
		// Login starts only after data loaded successfully, with IAP initialised first.
		if (bSuccess) {
			IAPHelper.Instance.Initialize();
			GlobalAppData.instance.GetBackendManager().StartLogin((bool loginSuccess) => {
				if (loginSuccess) {
					StartCoroutine(Co_WaitBeforeLoadingGame());
				} else {
					ShowCriticalErrorPopup(StringUtility.GetLocalizedString("Err_header"), StringUtility.GetLocalizedString("Err_loginFailed"));
					LogUtil.Error("[SSLog] LoginFailed. ProfileIsReady:" + BackendManager.ProfileIsReady + ", ErrorCode:" + BackendManager.GetLastError() +", Server Available: " + GlobalAppData.instance.GetBackendManager().IsAvailable());
				}
			});
		} else {
			string errorHeader = StringUtility.GetLocalizedString("Err_header");
			if (errorHeader == null)
				errorHeader = "Error";

			string errorMessage = StringUtility.GetLocalizedString("Err_downloadFailed");
			if (errorMessage == null)
				errorMessage = "Failed to load data";

			ShowCriticalErrorPopup(errorHeader, errorMessage);
			Debug.LogError("ERROR LOADING DATA");
		}
	}


	IEnumerator Co_WaitBeforeLoadingGame() {
		if (animator != null) {
			animator.SetTrigger("finish");
		}
		yield return new WaitForSeconds(WaitTimeBeforeLoadingGame);
		LoadNextMission();
	}

	void LoadNextMission() {
		// After a critical error nothing is scheduled. Otherwise each handler below unsubscribes
		// itself and, once the other condition also holds, the other too, so NextScene starts when
		// the last event arrives.
		if (HasCriticalError) {
		} else if (BackendManager.ProfileIsReady && GlobalAppData.instance.status == GlobalAppData.DataStatus.Ready) {
			StartCoroutine(NextScene());
		} else {
			BackendManager.OnPlayerProfileLoaded += HandleProfileLoaded;
			GlobalAppData.instance.OnDataReady += HandleDataReady;
		}

		// DisableLog suppresses warnings and plain log messages from here on.
		DisableLog();
	}

	void HandleDataReady() {
		GlobalAppData.instance.OnDataReady -= HandleDataReady;
		if (BackendManager.ProfileIsReady) {
			BackendManager.OnPlayerProfileLoaded -= HandleProfileLoaded;
			StartCoroutine(NextScene());
		}
	}

	void HandleProfileLoaded() {
		BackendManager.OnPlayerProfileLoaded -= HandleProfileLoaded;
		if (GlobalAppData.instance.status == GlobalAppData.DataStatus.Ready) {
			GlobalAppData.instance.OnDataReady -= HandleDataReady;
			StartCoroutine(NextScene());
		}
	}

	IEnumerator NextScene() {
		// Choose Next Scene
		string tutorialCompleteID = GlobalAppData.instance.globalVariableDictionary.TutorialCompleteMission();
		Dictionary<string, int> campaignMissionList = GlobalAppData.instance.playerProfile.campaignMissionStats;
		// The tutorial counts as finished when the campaign stats contain the mission ID from
		// TutorialCompleteMission; missing stats count as not finished.
		bool DEBUG_tutorialCompleted = campaignMissionList != null ? campaignMissionList.ContainsKey(tutorialCompleteID) : false;

		yield return new WaitUntil(() => { return !HasCriticalError; });

		string sceneName = GameManager.c_sceneMainMenu;
		// A player with no campaign stats gets the first tutorial mission, its match config chosen
		// by the TutorialMap test group; one with some stats but not the finishing mission goes to
		// the tutorial menu.
		if (!DEBUG_tutorialCompleted) {
			// Load Tutorial Scene first
			if (campaignMissionList == null || campaignMissionList.Count == 0) {
				string missionId = GlobalAppData.instance.globalVariableDictionary.TutorialMissionIds()[0];
				ABTestManager.TestGroup currentTestGroup = ABTestManager.GetTestGroup(ABTestManager.TestType.TutorialMap);
				GameManager.Instance.CurrentMatchConfig = MatchConfig.GetMatchConfigForTestGroup(missionId, currentTestGroup);
				sceneName = GameManager.Instance.CurrentMatchConfig.MatchScene;
			} else {
				// Load Cutscene
				sceneName = GameManager.c_tutorialMenu;
			}
		}

		yield return SceneManager.LoadSceneAsync(sceneName);
		ready = false;
		yield return null;
	}

	void AdjustResolution() {
		Resolution resolution = Screen.currentResolution;
		Debug.Log("[SSLog] Current Resolution: " + resolution);
		// Screens taller than 2000 pixels are scaled to 75%, e.g. 1440x2960 becomes 1080x2220; the
		// casts drop fractions.
		if (resolution.height > 2000) {
			resolution.width = (int)(resolution.width * 0.75f);
			resolution.height = (int)(resolution.height * 0.75f);
			Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
			Debug.Log("[SSLog] Adjust Resolution - New Resolution: " + Screen.currentResolution);
		}
	}
}
