/*
 * Drives the free-box and battle-box area of the lucky box screen. Initialise asks GlobalAppData
 * for the box status; on success the callback keeps the data, starts a once-a-second refresh of
 * the free-box timer and battle-box reset timer, and draws the battle-box row. Clicking a box
 * disables its button, opens the box through LuckyBoxProvider with UI input blocked, then reloads
 * the player profile and calls Initialise again. A static event lets the daily timer tell every
 * listening instance to reload its battle-box status.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LootCrateDisplayHandler : MonoBehaviour
{
    #region Members

    private LuckyBox.LuckyBoxStatus chestData;

    /// <summary>
    /// Static, so all instances share one invocation list; the empty lambda means invoking it never
    /// needs a null check.
    /// </summary>
    public static event Action OnReloadBattleBox = () => { };

    [SerializeField]
    private Text freeChestTimeRemainingTF;
    [SerializeField]
    private Button freeChestButton;
    [SerializeField]
    private GameObject freeChestAnim;
    [SerializeField]
    private GameObject freeBoxAmountDisplay;
    [SerializeField]
    private GameObject freeBoxReadyIcon;
    [SerializeField] 
    private LocalisationEntry freeChestLocalisationEntry;

    [SerializeField]
    private ToggleGameObject[] battleChestCounters;
    [SerializeField]
    private Button battleChestButton;
    [SerializeField]
    private Image[] battleBoxReadyIcons;
    [SerializeField]
    private Image[] battleBoxTakenIcons;
    [SerializeField]
    private GameObject[] battleBoxCollectable;
    [SerializeField]
    private GameObject battleBoxCollectableHighlight;
    /// <summary>
    /// Number of battle boxes already opened today; it chooses the next box slot and reward key.
    /// </summary>
    private int battleBoxesCollected;
    [SerializeField]
    private GameObject[] battleBoxHighlights;
    [SerializeField]
    private Text battleChestResetTimerTF;

    /// <summary>
    /// Begins at 24, so the first reading of the remaining day hours does not count as a rollover.
    /// </summary>
    private int lastRemainingDayTimeHour = 24;

    #endregion

    #region CustomMethods

    public void Initialise()
    {
        // Stops the earlier once-a-second refresh, so calling Initialise again never runs two of
        // them.
        CancelInvoke();

        GlobalAppData.instance.RequestLuckyBoxStatusData(ChestDataCallback);

        // Removing before adding keeps exactly one subscription however often Initialise runs.
        OnReloadBattleBox -= ReloadBattleBox;
        OnReloadBattleBox += ReloadBattleBox;
    }

    private void ChestDataCallback(bool bSuccess, LuckyBox.LuckyBoxStatus chestData)
    {
        // A destroyed component compares null in Unity, so a late reply after destruction changes
        // nothing.
        if (freeChestAnim == null)
        {
            return;
        }

        if (bSuccess)
        {
			if (chestData == null)
			{
                Debug.LogError("[SSLog] chestData is null with a strange reason.");
                return;
			}

            this.chestData = chestData;
            // The once-a-second refresh starts only after valid data has arrived, because it reads
            // this.chestData.
            InvokeRepeating("UpdateChestDisplayElements", 0f, 1f);
            UpdateBattleChestDisplay(chestData);
        }
    }

    private void UpdateChestDisplayElements()
    {
        // The returned flag is not used here.
        bool free = UpdateFreeChestDisplay();

        if (battleChestResetTimerTF != null)
        {
            UpdateBattleBoxTimer();
        }
    }

    // Returns false if a free box can be claimed right now.
    private bool UpdateFreeChestDisplay()
    {
        int availableFreeBoxes = this.chestData.GetAvailableFreeBoxAmount();
        if (availableFreeBoxes > 0)
        {
            freeChestButton.interactable = true;
            freeChestTimeRemainingTF.text = this.freeChestLocalisationEntry.localisedString;
            this.freeChestAnim.gameObject.SetActive(true);
            // The amount badge appears only when more than one free box is waiting, for example 2
            // but not 1.
            this.freeBoxAmountDisplay.SetActive(availableFreeBoxes > 1);
            this.freeBoxReadyIcon.SetActive(true);
            return false;
        }
        else
        {
            // In case if the server datetime is not refreshed as soon as when a user claims the box.
            freeChestButton.interactable = false;

            // The remaining seconds come from the stored status, so the countdown advances only
            // while that status stays current.
            int remainingSeconds = chestData.GetRemainingTimeForNextFreeBox();
            TimeSpan time = TimeSpan.FromSeconds(remainingSeconds);
            string s = TimeHelper.GetFormattedTimeRemaining(time);
            freeChestTimeRemainingTF.text = s;
            this.freeChestAnim.gameObject.SetActive(false);
            this.freeBoxReadyIcon.SetActive(false);
            return true;
        }
    }

    private void UpdateBattleBoxTimer()
    {
        int remainingDayTimeHour = GlobalAppData.instance.GetRemainingDayTimeHour();

        // If it goes over 24 hours after update, reload the battle box
        // To handle this situation, remainingDayTimeFromDB must be reloaded from SV.
        if(remainingDayTimeHour > lastRemainingDayTimeHour)
        {
            Debug.Log("[SSLog] Reload battle box");
            // Because the event is static, every subscribed instance reloads, not only this one.
            OnReloadBattleBox();
        }

        // The remaining hours normally fall through the day; a rise, such as 0 followed by 23,
        // means the day has reset.
        lastRemainingDayTimeHour = remainingDayTimeHour;
        battleChestResetTimerTF.text = GlobalAppData.instance.GetRemainingDayTimeString();
	}

    private void UpdateBattleChestDisplay(LuckyBox.LuckyBoxStatus chestData)
    {
        int value1 = chestData.GetBattleBoxGauge();
        this.battleBoxesCollected = chestData.battleBoxOpenCount;
        // Box n (counted from 0) needs a gauge of 5 × (n + 1). Example: gauge 12 and 1 box opened
        // give 10, so the button is enabled; counters 0–11 are lit, ready icon 1 (needs 10) shows
        // but 2 (needs 15) does not, and taken icon 0 shows.
        int value2 = 5 * (this.battleBoxesCollected + 1);
        for (int index = 0; index < this.battleChestCounters.Length; ++index)
            this.battleChestCounters[index].Initialise(index < value1);
        for (int index = 0; index < this.battleBoxReadyIcons.Length; ++index)
            this.battleBoxReadyIcons[index].gameObject.SetActive(value1 >= (index + 1) * 5 && this.battleBoxesCollected <= index);
        for (int index = 0; index < this.battleBoxTakenIcons.Length; ++index)
            this.battleBoxTakenIcons[index].gameObject.SetActive(index < this.battleBoxesCollected);
        this.battleChestButton.interactable = value1 >= value2;

        //battle box highlights (only show the next one
        foreach (GameObject g in battleBoxHighlights)
        {
            g.SetActive(false);
        }
        // Only the next unopened box is highlighted; after three opens none is.
        if (this.battleBoxesCollected < 3)
        {
            battleBoxHighlights[battleBoxesCollected].SetActive(true);
        }

        foreach (GameObject g in battleBoxCollectable)
        {
            g.SetActive(false);
        }
        battleBoxCollectableHighlight.SetActive(false);
        // Uses the same threshold as the button, so the collectable marker and the clickable
        // button agree.
        if (value1 >= (battleBoxesCollected + 1) * 5)
        {
            battleBoxCollectable[battleBoxesCollected].SetActive(true);
            battleBoxCollectableHighlight.SetActive(true);
        }
    }

    public void OnBattleChestClick()
    {
        UIManager.instance.ScreenClickedAnalytics("BBox");
        // The reward key joins "battleBox" and the count opened, for example "battleBox1";
        // arena-based rewards then append the arena level to the item id.
        string itemId = "battleBox" + battleBoxesCollected.ToString();
        rewardData battleBox = GlobalAppData.instance.rewardDictionary[itemId];
        string arenaBattleBoxId = battleBox.itemID;
        if (battleBox.useArenaLevel)
        {
            arenaBattleBoxId += GlobalAppData.instance.getArenaLevel();
        }
        openBattleBox(arenaBattleBoxId);
    }

    private void openBattleBox(string battleBoxID)
    {
        OpenLuckyBox(LuckyBox.SlotType.Battle, battleBoxID, 0, 0, BattleChestCallback);
        UIManager.instance.ScreenClickedAnalytics("BBox");
    }

    private void BattleChestCallback()
    {
        // Kept disabled until the profile reload calls Initialise and the battle-box row is drawn
        // again.
        battleChestButton.interactable = false;

        // Refresh the playerprofile info to update the sc count
        GlobalAppData.instance.GetBackendManager().GetUserData((bool success, ProfileData profile) =>
        {
            if (success)
            {
                GlobalAppData.instance.playerProfile = profile;
                UIManager.instance.RefreshHeader();
                // Initialise asks for fresh box status, which redraws both timers and the
                // battle-box row.
                Initialise();
            }
        });

        UIManager.instance.ReInitialiseDeckScreen();
    }

    public void OnFreeChestClick()
    {
        // Disabled at once to block repeated taps while the request is in progress.
        freeChestButton.interactable = false;
        OpenLuckyBox(LuckyBox.SlotType.Free, "lbi_01_" + GlobalAppData.instance.getArenaLevel(), 0, 0, FreeChestCallback);
        UIManager.instance.ScreenClickedAnalytics("FREE");
    }

    private void OpenLuckyBox(LuckyBox.SlotType type, string id, int costSC, int costHC, Action callback)
    {
        BackendManager backend = GlobalAppData.instance.GetBackendManager();
        UIManager ui = UIManager.instance;
        // Interaction is turned back on when a reveal finishes and a callback was given, or when
        // no box data arrives.
        ui.SetUIInteractionState(false, true);
        // These delegates let the provider switch the UI camera off and back on around the box
        // reveal.
        LuckyBoxProvider.Instance.HideUIDelegate = () => ui.SetCameraActivationState(false);
        LuckyBoxProvider.Instance.ShowUIDelegate = () => ui.SetCameraActivationState(true);
        LuckyBoxProvider.Instance.OpenLuckyBox(backend, type, id, costSC, costHC, (luckyBoxInfo boxData) =>
        {
            if (boxData != null)
            {
                // The reveal runs only when box data came back; otherwise input is restored at
                // once and the caller's callback never runs.
                LuckyBoxProvider.Instance.ShowLuckyBoxAsync(boxData, () =>
                {
                    if (callback != null)
                    {
                        callback();
                        ui.SetUIInteractionState(true, true);
                    }
                });
            }
            else
            {
                ui.SetUIInteractionState(true, true);
            }
        }, -1);
    }

    private void FreeChestCallback()
    {
        freeChestButton.interactable = false;

        // Refresh the playerprofile info to update the sc count
        GlobalAppData.instance.GetBackendManager().GetUserData((bool success, ProfileData profile) =>
        {
            if (success)
            {
                GlobalAppData.instance.playerProfile = profile;
                UIManager.instance.RefreshHeader();
                UIManager.instance.ReInitialiseDeckScreen();
                Initialise();
            }
        });
    }

    private void OnDestroy()
    {
        CancelInvoke();
        // The event is static, so without this a destroyed instance would stay in the shared list.
        OnReloadBattleBox -= ReloadBattleBox;
    }

    private void ReloadBattleBox()
    {
        // Update BattleBox UI
        GlobalAppData.instance.GetBackendManager().GetLuckyBoxStatus(result =>
        {
            // Only the shared status and the battle-box row are refreshed; this.chestData is left
            // as it was, so the free-box display keeps using the data from the last Initialise.
            GlobalAppData.instance.luckyBoxStatus = result;
            UpdateBattleChestDisplay(result);
        });
    }
    #endregion
}
