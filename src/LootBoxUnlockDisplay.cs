/*
 * Shows one loot box slot: the box icon and arena, its unlock duration or live countdown, and its
 * rush cost or a free label. It switches between groups of objects for the empty, request,
 * progress, ready and blocked states. Initialise picks the state from the slot's info and the
 * static OneLootBoxInProgress flag, which must be set before it is called. The countdown refreshes
 * itself each second through Invoke and moves the slot to ready at zero. OnClick either opens the
 * unlock popup or, for the box being unlocked, rushes it through the popup or opens it directly.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using System;
using GameSparks.Analytics;

public class LootBoxUnlockDisplay : MonoBehaviour
{

    [SerializeField]
    int slot;

    [SerializeField]
    Button button;

    [SerializeField]
    GameObject boxDisplayRoot;

    [SerializeField]
    Image iconHolder;


    [SerializeField]
	Text luckyBoxArenaTF;
	[SerializeField]
	GameObject timeRemainingRoot;
	[SerializeField]
	Text timeRemainingTF;
	[SerializeField]
	GameObject rushDisplayRoot;
	[SerializeField]
	Image currencyIcon;
	[SerializeField]
	Text unlockAmountTF;

	[SerializeField]
	GameObject[] emptyStateObjects;
	[SerializeField]
	GameObject[] requestStateObjects;
	[SerializeField]
	GameObject[] progressStateObjects;
	[SerializeField]
	GameObject[] readyStateObjects;
	[SerializeField]
	GameObject[] blockedStateObjects;

	[SerializeField]
	LootBoxInfoAndUnlockPopupHandler startUnlockPopup;


	LuckyBoxUnlockInfo LuckyBoxInfo;
	int secondsRemaining;
	int rushCost;

	enum luckyBoxState {
		empty,
		request,
		progress,
		ready,
		blocked,
		none
	}

	/// <summary>
	/// Starting at none means the first changeHighlights call only turns objects on, with nothing
	/// to turn off.
	/// </summary>
	luckyBoxState currentState = luckyBoxState.none;

	/// <summary>
	/// Shared by every slot. LootboxInventoryHandler sets it before initialising the slots.
	/// </summary>
	public static bool OneLootBoxInProgress = false;

	public void Initialise(LuckyBoxUnlockInfo info)
    {
        LuckyBoxInfo = info;

		UpdateLuckyBoxIconAndName ();
       
		if(LuckyBoxInfo != null){
			if(LuckyBoxInfo.bUnlockStarted){
				changeHighlights (luckyBoxState.progress);
			} else if(OneLootBoxInProgress){
				changeHighlights (luckyBoxState.blocked);
			} else {
				changeHighlights (luckyBoxState.request);
			}

			// Durations in whole hours show as hours, so 10800 s gives 3H. Any other value, such
			// as 5400, hides the label and logs a warning. A started unlock then replaces this
			// text with the countdown.
			int timeToUnlock = GlobalAppData.instance.luckyBoxDictionary[info.luckyBoxID].unlockTime;

			if(timeToUnlock % (60 * 60) == 0){
				timeRemainingRoot.SetActive(true);
				timeRemainingTF.text = (timeToUnlock / (60 * 60)).ToString () + "H";
			}
			else {
				timeRemainingRoot.SetActive(false);
				Debug.LogWarning("Unhandled timeframe for a box: " + timeToUnlock + " s");
			}
			UpdateTimerDisplay ();
		} else {
			changeHighlights (luckyBoxState.empty);
		}
	}


    void UpdateLuckyBoxIconAndName()
    {
        // Both info and a non-empty box ID are needed before the crate lookup. Otherwise, the box
        // display is hidden and cleared.
        if (LuckyBoxInfo != null && !String.IsNullOrEmpty(LuckyBoxInfo.luckyBoxID))
        {
            RewardUIConfig luckyBoxInfo = GetLuckyBoxInfo();
            boxDisplayRoot.SetActive(true);
            iconHolder.sprite = luckyBoxInfo.icon;
            luckyBoxArenaTF.text = StringUtility.GetLocalizedString("arena") + " " + LuckyBoxInfo.arenaCollectedIn;
        }
        else
        {
            boxDisplayRoot.SetActive(false);
            iconHolder.sprite = null;
            luckyBoxArenaTF.text = string.Empty;
        }
    }
	 
    // Get the lucky box info (name) from the database using the lucky box ID from the account
    RewardUIConfig GetLuckyBoxInfo()
    {
        StoreCrateData luckyBoxInfo = BackendManager.Instance.getCrateInfo(LuckyBoxInfo.luckyBoxID, GlobalAppData.instance.getArenaLevel());
        return new RewardUIConfig() { name = luckyBoxInfo.name, icon = GlobalAppData.instance.GetUnitIcon(luckyBoxInfo.iconId, true) };
    }

	void UpdateTimerDisplay(){

		// A slot with no box cancels any pending refresh. An unlock that has not started does
		// nothing and does not reschedule.
		if(LuckyBoxInfo == null){
			CancelInvoke ("UpdateTimerDisplay");
			return;
		}

		if(LuckyBoxInfo.bUnlockStarted){
			timeRemainingRoot.SetActive(true);
			secondsRemaining = TimeHelper.GetSecondsUntilTargetTime (LuckyBoxInfo.GetUnlockTime ());
			if(secondsRemaining > 0){
				timeRemainingTF.text = TimeHelper.GetFormattedTimeRemaining( LuckyBoxInfo.GetUnlockTime() );
				UpdateRushCostDisplay ();
				Invoke ("UpdateTimerDisplay", 1);
			} else {
				timeRemainingTF.text = StringUtility.GetLocalizedString("freeChestReady");
				UpdateRushCostDisplay ();
				changeHighlights (luckyBoxState.ready);
				CancelInvoke ("UpdateTimerDisplay");
			}
		}

	}

	void UpdateRushCostDisplay(){
		// This reads the secondsRemaining just computed by UpdateTimerDisplay. The rush root stays
		// visible in both cases; only the currency icon is hidden when the box is free.
		if(secondsRemaining > 0){
			rushDisplayRoot.SetActive(true);
			rushCost = LuckyBoxInfo.GetRushCost();
			currencyIcon.gameObject.SetActive(true);
			unlockAmountTF.text = rushCost.ToString();
		} else {
			rushDisplayRoot.SetActive(true);
			currencyIcon.gameObject.SetActive(false);
			unlockAmountTF.text = StringUtility.GetLocalizedString("free");
		}

	}

	public void OnClick(){
        UIManager.instance.ConditionalTutorialCheck("unlockLuckyBox");

		// The whole profile inventory is scanned, not just the four shown slots.
		bool bOneLootBoxIsAlreadyUnlocking = false;
		foreach(LuckyBoxUnlockInfo luckyBox in GlobalAppData.instance.playerProfile.luckyBoxInventory){
			if (luckyBox == null)
			{
				continue;
			}
			if(luckyBox.bUnlockStarted){
				bOneLootBoxIsAlreadyUnlocking = true;
				break;
			}
		}
		// With nothing unlocking, the popup opens in its start-unlock state for this slot.
		if(!bOneLootBoxIsAlreadyUnlocking){
			startUnlockPopup.Initialise (LuckyBoxInfo, slot);
			return;
		}

		// Is an unlock in progress, if so, is it is unlocking the box the player is pressing?
		if(LuckyBoxInfo != null && LuckyBoxInfo.bUnlockStarted){
			// IF THE BOX IS STILL LOCKED
			if(secondsRemaining > 0){
				// A locked box goes to the popup, which is in its rush state because the unlock
				// has started. Clicks on any other box while one is unlocking do nothing.
				RushLuckyBoxOpening();
			}
			else
			{
				OpenLuckybox();
			}
		}
	}



	void RushLuckyBoxOpening() {
		startUnlockPopup.Initialise (LuckyBoxInfo, slot);
	}

	
	// This is used in BOTH CASES to either open a box
	// OR open a box you have rushed have paid for the box.
	void RushPurchaseCallback(bool bSuccess)
	{
		if(bSuccess)
		{
			OpenLuckybox();
		}
		else
		{

		}
	}
 
	// This is used in BOTH CASES to either open a box
	// OR open a box you have rushed have paid for the box.
	void OpenLuckybox()
	{
		// slot must index the profile inventory. An empty entry sends an empty box ID.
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

		// Unlike the popup's version, completion only reinitialises the loot box screen and
		// restores interaction. RefreshHeader runs immediately after the show starts.
		UIManager.instance.SetUIInteractionState(false, true);
		LuckyBoxProvider.Instance.HideUIDelegate = () => UIManager.instance.SetCameraActivationState(false);
		LuckyBoxProvider.Instance.ShowUIDelegate = () => UIManager.instance.SetCameraActivationState(true);
		LuckyBoxProvider.Instance.ShowLuckyBoxAsync(boxInfo, () =>
		{
			UIManager.instance.ReinitialiseScreen((int)UIManager.Screen.End_Lootbox_ScreenHandler);
			UIManager.instance.SetUIInteractionState(true, true);
		});
		UIManager.instance.RefreshHeader();
    }

	void RushPurchaseFailCallback(bool bConfirm)
	{
		if (bConfirm)
		{
            UIManager.instance.GotToStoreAndViewCurrencyBundles();
		}
	}





	void changeHighlights(luckyBoxState state){
		Debug.Log(slot + " set to " + state);
		// Repeating the current state returns early after the log, so the objects and the button
		// are not toggled again.
		if(state == currentState) {
			return;
		}
		// The old state's objects are turned off before the new state's are turned on. For
		// example, going from progress to ready hides progressStateObjects, then shows
		// readyStateObjects.
		switch(currentState){
			case luckyBoxState.empty:
				foreach(GameObject go in emptyStateObjects){
					go.SetActive(false);
				}
				break;
			case luckyBoxState.progress:
				foreach(GameObject go in progressStateObjects){
					go.SetActive(false);
				}
				break;
			case luckyBoxState.ready:
			foreach(GameObject go in readyStateObjects){
				go.SetActive(false);
			}
				break;
			case luckyBoxState.request:
				foreach(GameObject go in requestStateObjects){
					go.SetActive(false);
				}
				break;
			case luckyBoxState.blocked:
				foreach(GameObject go in blockedStateObjects){
					go.SetActive(false);
				}
				break;
			case luckyBoxState.none:
				break;
		}
		switch(state){
			case luckyBoxState.empty:
				foreach(GameObject go in emptyStateObjects){
					go.SetActive(true);
				}
				// The button is disabled only for empty and blocked slots.
				button.interactable = false;
				break;
			case luckyBoxState.progress:
				foreach(GameObject go in progressStateObjects){
					go.SetActive(true);
				}
				button.interactable = true;
				break;
			case luckyBoxState.ready:
				foreach(GameObject go in readyStateObjects){
					go.SetActive(true);
				}
				button.interactable = true;
				break;
			case luckyBoxState.request:
				foreach(GameObject go in requestStateObjects){
					go.SetActive(true);
				}
				button.interactable = true;
				break;
			case luckyBoxState.blocked:
				foreach(GameObject go in blockedStateObjects){
					go.SetActive(true);
				}
				button.interactable = false;
				break;
			case luckyBoxState.none:
				break;
		}


		currentState = state;
	}
}
