/*
 * Runs the loading screen shown before a match. In multiplayer it shows an estimated wait, the
 * elapsed search time and a cancel button. When GameManager enables the NPC fallback, it also
 * starts a stopwatch that calls MatchWithNPC when it runs out. In single player those elements are
 * hidden. Animator behaviours set BGFadedIn and UIFinished, and Update acts once on each flag:
 * first it hides the previous menu scene, then it asks GameManager to hide the load scene.
 * Handlers subscribed to GameManager events in Start are removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using GameSparks.Analytics;

public class LoadToMatchUIHandler : MonoBehaviour {
	public Text Txt_LoadingText;
	public CanvasGroup CG_BG;
	public Animator BG_Animator;
	public Button BtnCancelButton;
	public Text TxtEstimatedTime;
	public Text TxtWaitTime;
	public Text TxtEstimatedTimeValue;

	bool BGFadedIn;
	bool MainUISceneHidden;
	bool UIFinished;
	bool UIHidden;

	Warzone.System.Stopwatch WaitTimeStopWatch;
	private float WaitTimeBeforeMatchingWithNPC;

	private const float WAIT_TIME_RANGE = 2f;
	private const float WAIT_TIME_RANGE_CHALLENGE = 15f;

	[SerializeField]
	private LocalisationEntry startingMatchLocalisation;
	[SerializeField]
	private LocalisationEntry unableToConnectToPhotonLocalisation;

	void Start () {
		
		if (GameManager.IsMultiplayer) {
			// Get wait time before matching with npc
			WaitTimeBeforeMatchingWithNPC = GlobalAppData.instance.globalVariableDictionary.GetWaitTimeBeforeMatchingWithNPC();
			if (GameManager.Instance.CurrentMatchConfig.IsChallengeMatch) {
				WaitTimeBeforeMatchingWithNPC = GlobalAppData.instance.globalVariableDictionary.GetWaitTimeBeforeMatchingWithNPCInChallenge();
			}
			// Challenge matches widen the random spread to 15 s and shift only the displayed
			// estimate 10 s earlier. For example, a 30 s challenge wait shows an estimate from 5
			// to 34 sec.
			float waitTimeRange = WAIT_TIME_RANGE;
			float centerOfWaitTime = 0f;
			if (GameManager.Instance.CurrentMatchConfig.IsChallengeMatch)
			{
				waitTimeRange = WAIT_TIME_RANGE_CHALLENGE;
				centerOfWaitTime = -10f;
			}
			if (GameManager.Instance.MatchWithNPCFallback) {
				WaitTimeStopWatch = new Warzone.System.Stopwatch();
				// The fallback timer is drawn separately from the displayed estimate. With a 20 s
				// wait and a range of 2, it lasts 18 to 21 seconds.
				WaitTimeStopWatch.Start( GetRandomNumberInRangeOfCenter((int)WaitTimeBeforeMatchingWithNPC, (int)waitTimeRange) );
				WaitTimeStopWatch.OnTimeIsUp += MatchWithNPC;
			}
			// Attach event to find player
			if (GameManager.Instance.PlayerCount == 2)
			{
				HandlePlayerConnected(2);
			}
			else
			{
				GameManager.Instance.OnPlayerConnected += HandlePlayerConnected;
			}
			TxtEstimatedTimeValue.text = GetRandomedEstimatedTime((int)WaitTimeBeforeMatchingWithNPC + (int)centerOfWaitTime, (int)waitTimeRange);
		}
		else
		{
			Txt_LoadingText.text = startingMatchLocalisation.localisedString;
			BtnCancelButton.gameObject.SetActive(false);
			TxtEstimatedTime.gameObject.SetActive(false);
			TxtWaitTime.gameObject.SetActive(false);
			TxtEstimatedTimeValue.gameObject.SetActive(false);
		}

		// Connect to Animator Events
		BG_Animator.GetBehaviour<AnimatorEnteredState>().OnStateEntered += HandleUIFadedIn;
		BG_Animator.GetBehaviour<AnimatorFinished>().OnStateEntered += HandleUIFinished;
		GameManager.Instance.OnPhotonConnectStatusChanged += HandleConnectingFailed;
		// Calling the handler with the current status catches a failure that happened before
		// subscribing.
		HandleConnectingFailed(GameManager.Instance.PhotonConnectStatus);
	}

	void HandleConnectingFailed(PhotonConnectionStatus newStatus) {
		if (newStatus == PhotonConnectionStatus.ConnectionFailed) {
			// Only a failed status is handled, and the handler unsubscribes so the message is set
			// once.
			GameManager.Instance.OnPhotonConnectStatusChanged -= HandleConnectingFailed;
			// Handle the case that the connection to the photon failed
			SetLoadingText(unableToConnectToPhotonLocalisation.localisedString);
		}
	}

	private string GetRandomedEstimatedTime(int centerVal, int range)
	{
		return GetRandomNumberInRangeOfCenter(centerVal, range).ToString() + "sec";
	}

	private int GetRandomNumberInRangeOfCenter(int centerVal, int range)
	{
		// Unity's integer Random.Range excludes its maximum, so the result lies between centerVal
		// - range and centerVal + range - 1.
		return UnityEngine.Random.Range(-(range), range) + centerVal;
	}

	void MatchWithNPC()
	{
		// Remove event and play with NPC
		WaitTimeStopWatch.OnTimeIsUp -= MatchWithNPC;
		BtnCancelButton.gameObject.SetActive(false);
		GameManager.Instance.MatchWithNPC();
	}

	void HandleUIFinished( ) {
		UIFinished = true;
	}

	void HandleUIFadedIn() {
		BGFadedIn = true;
	}

	void Update () {
		if (GameManager.IsMultiplayer) {
			// Update Match Searching Duration
			if (GameManager.Instance.MatchWithNPCFallback) {
				WaitTimeStopWatch.UpdateTime();
			}
			// WaitTimeStopWatch is created only when the fallback is enabled, so it is read here
			// only when it exists.
			if (WaitTimeStopWatch != null) {
				TxtWaitTime.text = ConvertTimeSpanToClock(WaitTimeStopWatch.TimePassedSinceStart);
			}
		}
		
		// Hide Main Scene
		if (BGFadedIn && !MainUISceneHidden) {
			HidePreviousScene();
            if (GameManager.IsSinglePlayer)
            {
                BG_Animator.SetBool("FoundPlayer", true);
            }
			MainUISceneHidden = true;
		}
		
		// Hide UI, remove Loading Scene
		if (UIFinished && !UIHidden) {
			// GameManager's HideLoadScene is invoked by name four seconds later, and UIHidden
			// limits this to one call.
			GameManager.Instance.Invoke("HideLoadScene", 4f) ;
			UIHidden = true;
		}
	}

	void HidePreviousScene()
	{
		// Every loaded scene is checked by name, so the main menu and campaign scenes are both
		// hidden if both are loaded.
		for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; ++i)
		{
			Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneAt(i);
			if (scene.name == GameManager.c_sceneMainMenu) {
				GameManager.Instance.HideIntroScene();
			} else if (scene.name == GameManager.c_campaign) {
				GameManager.Instance.HideCampaignScene();
			}
		}
	}

	string ConvertTimeSpanToClock(float pastTime)
	{
		int FloorMinuteCount = (int)pastTime / 60;
		// The time is truncated to whole seconds: 125.7 becomes 2 minutes and 5 seconds, shown as
		// 2:05.
		int FloorSecondCount = (int)pastTime - (FloorMinuteCount * 60);
		// If FloorSecond Count == 0, instead of 0 display 00
		return FloorMinuteCount.ToString() + ":" + FloorSecondCount.ToString("00");
	}

	void HandlePlayerConnected( int playerCount)
	{
		if (playerCount == 2)
		{
			SetLoadingText("Found Player");
			// Stopping the stopwatch and removing MatchWithNPC keeps the NPC fallback from firing
			// after a real opponent has joined.
			if (WaitTimeStopWatch != null) {
				WaitTimeStopWatch.Stop();
				WaitTimeStopWatch.OnTimeIsUp -= MatchWithNPC;
			}
			BG_Animator.SetBool("FoundPlayer", true);
			BtnCancelButton.gameObject.SetActive(false);
		}
	}

	void SetLoadingText(string newTxt) {
		Txt_LoadingText.text = (newTxt);
	}

	public void CancelMatchmaking() {
		GameManager.Instance.LeaveRoom();
		GameManager.Instance.AfterMatchCleanup();
		GameManager.Instance.GoToMainMenu();
	}

	public void OnDestroy() {
		// Removing a handler that was never added does nothing for C# events, so both removals are
		// made whichever branch Start took.
		GameManager.Instance.OnPhotonConnectStatusChanged -= HandleConnectingFailed;
		GameManager.Instance.OnPlayerConnected -= HandlePlayerConnected;
	}
}
