/*
 * Runs the popup for one loot box slot. Initialise fills in the crate contents, name and icon,
 * then picks the start-unlock or rush-opening state depending on whether the unlock has begun, and
 * shows the matching root. OnButtonPressed routes the single button by that state. Starting an
 * unlock goes to BackendManager, while rushing or opening checks hard currency and opens the box
 * through LuckyBoxProvider. In the rush state, a countdown refreshes itself each second through
 * Invoke until Close cancels it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using GameSparks.Analytics;

public class LootBoxInfoAndUnlockPopupHandler : MonoBehaviour {
	private LuckyBoxUnlockInfo luckyBoxinfo;

	[SerializeField]
	private CrateContentInfoHandler crateContentDisplay;
	[SerializeField]
	private GameObject rushRoot;

	[SerializeField]
	private Text luckyBoxNameTF;
	[SerializeField]
	private Text timeRemainingTF;
	[SerializeField]
	private Text costTF;

	[SerializeField]
	private Image boxRewardImage;


	[SerializeField]
	private GameObject startOpenRoot;


	private int slot;

	state currentState;
	int secondsRemaining;
	enum state {
		initialise,
		startUnlock,
		rushOpening
	}

	#region /// Initialise ///
	public void Initialise(LuckyBoxUnlockInfo info, int slot){
		gameObject.SetActive (true);
		this.luckyBoxinfo = info;
		this.slot = slot;
		PopulateCrateInfo ();
		// The initialise state is never chosen here, so only rushOpening does extra work below,
		// which is starting the countdown.
		currentState = info.bUnlockStarted ? state.rushOpening : state.startUnlock;

		rushRoot.SetActive (currentState == state.rushOpening);
		startOpenRoot.SetActive (currentState == state.startUnlock);

		switch (currentState) {
		case state.initialise:
			break;
		case state.startUnlock:
			break;
		case state.rushOpening:
			ShowRushInfo ();
			break;
		}

	}

	void ShowRushInfo(){
		Debug.LogWarning ("RUSH INFO");
		UpdateTimerDisplay ();
	}

	void PopulateCrateInfo(){
		// Crate data is looked up by box ID at the player's current arena level. The name key is
		// the crate name plus _name, and the image keeps its previous sprite when no icon is
		// found.
		StoreCrateData crateInfo =  BackendManager.Instance.getCrateInfo (luckyBoxinfo.luckyBoxID, GlobalAppData.instance.getArenaLevel ());
		crateContentDisplay.Initialise (crateInfo);
		luckyBoxNameTF.text = StringUtility.GetLocalizedString(crateInfo.name + "_name");

		Sprite icon = GlobalAppData.instance.GetUnitIcon(crateInfo.iconId, true);
		if(icon != null){
			boxRewardImage.sprite = icon;
		}
	}

	#endregion

	#region /// Update Rush Countdown ///

	void UpdateTimerDisplay(){
		if(luckyBoxinfo.bUnlockStarted){
			secondsRemaining = TimeHelper.GetSecondsUntilTargetTime (luckyBoxinfo.GetUnlockTime ());
			if(secondsRemaining > 0){
				timeRemainingTF.text = TimeHelper.GetFormattedTimeRemaining( luckyBoxinfo.GetUnlockTime ());
				costTF.text = luckyBoxinfo.GetRushCost ().ToString ();
				// The method reschedules itself one second later while time remains.
				// secondsRemaining is also what AttemptOpen reads to choose between opening and
				// rushing.
				Invoke ("UpdateTimerDisplay", 1);
			}
			else
			{
				timeRemainingTF.text = StringUtility.GetLocalizedString("freeChestReady");
				costTF.text = StringUtility.GetLocalizedString("free");
				CancelInvoke ("UpdateTimerDisplay");
			}
		}
		else
		{
			timeRemainingTF.text = "00:00:00";
		}
	}
	#endregion

	#region /// Button Presses ///
	public void OnButtonPressed(){
		switch (currentState) {
		case state.rushOpening:
			AttemptOpen ();
			break;
		case state.startUnlock:
			AttemptToStartUnlock();
			break;
		default:
			break;
		}
	}
	#endregion

	#region /// input checks ///

	void AttemptOpen(){
		// Open box if unlock finished
		if (secondsRemaining <= 0) {
			Debug.Log ("ATTEMPT TO OPEN LUCKY BOX HERE");
			OpenLuckybox ();
		} else{
			AttemptRush();
		}
	}

	void AttemptRush(){
		Debug.Log ("ATTEMPT RUSH FUNC");
		int rushCost = luckyBoxinfo.GetRushCost ();
		int inventory = (int)GlobalAppData.instance.playerProfile.hardCurrency;

		// Check to see if the player has enough credits to buy the rush
		if (rushCost > inventory) {

			PopupData popupData = new PopupData();
			popupData.bCancel = true;
			popupData.headerText = StringUtility.GetLocalizedString("Err_header");
			popupData.bodyText = StringUtility.GetLocalizedString("Popup_TextOutOfCredits");
			popupData.callback = RushPurchaseFailCallback;
			UIManager.instance.ShowPopup(popupData);
		}
		else {
			// When the player can afford it, the rush goes to the same OpenLuckybox call used for
			// a finished box.
			OpenLuckybox ();
		}
	}

	void RushPurchaseFailCallback(bool bConfirm)
	{
		// Confirming goes to the store's currency bundles and closes this popup. Declining leaves
		// it open.
		if (bConfirm)
		{
            UIManager.instance.GotToStoreAndViewCurrencyBundles();
			Close();
		}
	}

	void AttemptToStartUnlock(){
		// The unlock request is asynchronous. On success, the loot box screen is reinitialised so
		// the slots show the new state. On error, the failure is only logged and the popup stays
		// open.
		BackendManager.Instance.StartUnlockingLuckyBoxInSlot (slot, StartUnlockSuccess, StartUnlockError);
	}
		
	void StartUnlockSuccess(LuckyBoxUnlockInfo info){
		Debug.LogWarning ("SUCCESS STARTING UNLOCK PROCESS");
		UIManager.instance.ReinitialiseScreen ((int)UIManager.Screen.End_Lootbox_ScreenHandler);
		Close ();
	}

	void StartUnlockError(string error){
		Debug.LogWarning ("ERROR : " + error);
	}

	private void OpenLuckybox()
	{
		// slot must be a valid index into the profile inventory. An empty entry sends an empty box
		// ID.
		string luckyBoxID = GlobalAppData.instance.playerProfile.luckyBoxInventory[slot] != null ? GlobalAppData.instance.playerProfile.luckyBoxInventory[slot].luckyBoxID : string.Empty;
		LuckyBoxProvider.Instance.OpenLuckyBox(BackendManager.Instance, LuckyBox.SlotType.Loot,
												luckyBoxID, 0, 0, OpenLuckyBoxCallback, slot);
	}

	void OpenLuckyBoxCallback(luckyBoxInfo boxInfo)
    {
		if (boxInfo == null)
		{
			Debug.LogError("boxInfo was null");
			return;
		}

		// Hides the UI's Camera
		UIManager.instance.SetUIInteractionState(false, true);
		// While the box is shown, interaction is off and the provider toggles the UI camera
		// through these delegates. The completion callback restores interaction and closes the
		// popup, but RefreshHeader runs right away rather than after completion.
		LuckyBoxProvider.Instance.HideUIDelegate = () => UIManager.instance.SetCameraActivationState(false);
		LuckyBoxProvider.Instance.ShowUIDelegate = () => UIManager.instance.SetCameraActivationState(true);
		LuckyBoxProvider.Instance.ShowLuckyBoxAsync(boxInfo, () =>
		{
			UIManager.instance.ReinitialiseScreen((int)UIManager.Screen.End_Lootbox_ScreenHandler);
			UIManager.instance.SetUIInteractionState(true, true);
			Close();
		});
		UIManager.instance.RefreshHeader();
    }



	#endregion

	public void Close(){
		// Cancelling the pending invoke stops a hidden popup from ticking its countdown.
		CancelInvoke ("UpdateTimerDisplay");
		gameObject.SetActive (false);
	}
}
