/*
 * Drives the clan screen, which shows one of three states each time it is activated. A player
 * below the unlock level gets a locked message. A profile with no clan ID gets the join/create
 * panel. Otherwise the main clan view appears once the player's clan info arrives asynchronously.
 * Actions such as create, join, edit, leave, post and gift request call GlobalAppData with
 * callbacks: success reruns Initialise so the screen is re-evaluated, and failure shows a
 * localized error popup. While a friendly battle config is set, the friendly battle and clan info
 * buttons and the header and footer are made non-interactable; the handler is unsubscribed in
 * OnDestroy.
 */
using GameSparks.Api.Responses;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ClanScreenHandler : ScreenHandlerBase
{
    [SerializeField] private GameObject lockedDisplay;
    [SerializeField] private GameObject joinCreateDisplay;
    [SerializeField] private GameObject clainMainScreen;
    [SerializeField] private ClanNewsDisplay clanNewsDisplay;

    [SerializeField] private ClanSelectPopup selectClan;
    [SerializeField] private ClanInfoHeader clanHeader;
    [SerializeField] private ClanCreatePopup createClanPopup;
    [SerializeField] private ClanInfoPopup clanInfoPopup;

    [SerializeField] private InputField clanMessageIF;

    [SerializeField] private ClanCardSelectForGifting giftCardSelectionPopup;
    [SerializeField] private GlobalClanLeaderboard globalClanLadderPopup;

    [SerializeField] private Button giftRequestButton;
    [SerializeField] private Text CooldownTimerTF;
    [SerializeField] private Text ClanScreenLockedTF;
    [SerializeField] private Button BtnFriendlyBattleReuqest;
    [SerializeField] private Button BtnClanInfo;
    
    public override void Initialise()
    {
        base.Initialise();
        //kill any overflow popups first.
        clainMainScreen.SetActive(false);
        joinCreateDisplay.SetActive(false);
        createClanPopup.gameObject.SetActive(false);
        lockedDisplay.SetActive(false); 
        selectClan.gameObject.SetActive(false);
        clanInfoPopup.gameObject.SetActive(false);

        playerLevelConfig pl = GlobalAppData.instance.GetPlayerLevelInfo();
        // The level check comes before the clan ID check, so a player under the unlock level sees
        // the locked message even if the profile holds a clan ID.
        if (pl.playerLevel < GlobalAppData.instance.globalVariableDictionary.clanUnlockLevelRequirement())
        {
            // The localized message is a format string whose placeholder receives the required
            // level.
            ClanScreenLockedTF.text = String.Format(StringUtility.GetLocalizedString("clan_LockedMessage"), GlobalAppData.instance.globalVariableDictionary.clanUnlockLevelRequirement());
            lockedDisplay.SetActive(true);
        }
        else if (string.IsNullOrEmpty(GlobalAppData.instance.playerProfile.clanID))
        {
            joinCreateDisplay.SetActive(true);
        }
        else
        {
            // The main screen is shown only when InitialisePlayerClan runs from this request;
            // until then every panel stays hidden.
            GlobalAppData.instance.RequestPlayerClanInfo(InitialisePlayerClan);
        }

        // Removing before adding keeps a single subscription, because Initialise runs on every
        // activation and again after each successful clan action.
        GameManager.Instance.OnFriendlyBattleConfigChanged -= SetOnlyAllowLimitedUIInteractability;
        GameManager.Instance.OnFriendlyBattleConfigChanged += SetOnlyAllowLimitedUIInteractability;
    }

    private void SetOnlyAllowLimitedUIInteractability(FriendlyBattleConfig config)
    {
        // A null config turns the buttons, footer and header interactable; any non-null config
        // turns them all off.
        var flag = config == null;
        SetFriendlyBattleRequestInteractableState(flag);
        SetClanInfoBtntInteractableState(flag);
        UIManager.instance.SetFooterInteractableState(flag);
        UIManager.instance.SetHeaderInteractableState(flag);
    }

    private void UpdateRequestButton(bool forceToDisable = false)
    {
        if (giftRequestButton)
        {
            // With forceToDisable set, IsRequestable is skipped, so the cooldown label is not
            // refreshed on that path.
            giftRequestButton.interactable = forceToDisable ? false : IsRequestable();
            if (giftRequestButton.interactable)
            {
                // The clan highlight is only switched on here, never off.
                UIManager.instance.setClanHighlight(true);
            }
        }
    }

    private void InitialisePlayerClan(ClanData data)
    {
        // Unity's == treats a destroyed object as null, so this returns early if the main screen
        // no longer exists when the asynchronous clan request answers.
        if (clainMainScreen == null)
        {
            Debug.LogWarning("Couldnt not InitialisePlayerClan" );
            return;            
        }
        
        clanHeader.Initialise(data, EditClanCallback);
        clanNewsDisplay.Initialise();
        
        clainMainScreen.SetActive(true);

        UpdateRequestButton(false);
    }

    public override void OnScreenActivate()
    {
        Initialise();
    }

    public void OnButtonPress(string cmd)
    {
        // Commands other than the four listed are ignored.
        switch (cmd)
        {
            case "create":
                CreateClan();
                break;
            case "join":
                // The select popup opens only when the list of joinable clans comes back.
                GlobalAppData.instance.RequestClansToJoin(DisplayValidClans);
                break;
            case "requestGift":
                RequestGift();
                break;
            case "ladder":
                ShowGlobalLadder();
                break;
        }
    }

    private void CreateClan()
    {
        createClanPopup.gameObject.SetActive(true);
        createClanPopup.Initialise(CreateClanCallback);
    }

    private void CreateClanCallback(bool bSuccess)
    {
        // On success Initialise reruns and picks the screen state from the profile again; on
        // failure the create popup is closed before the error is shown.
        if (bSuccess)
        {
            Initialise();
        }
        else
        {
            createClanPopup.gameObject.SetActive(false);
            PopupData pd = new PopupData();
            pd.bCancel = false;
            pd.headerText = StringUtility.GetLocalizedString("Err_header");
            pd.bodyText = StringUtility.GetLocalizedString("unableToCreateClan");
            pd.callback = null;
            UIManager.instance.ShowPopup(pd);
        }
    }

    private void DisplayValidClans(List<ClanData> validClans)
    {
        selectClan.gameObject.SetActive(true);
        // The select popup receives the shared clanInfoPopup and calls JoinClan with the chosen
        // clan's ID.
        selectClan.Initialise(validClans, clanInfoPopup, JoinClan);
    }

    private void JoinClan(string id)
    {
        GlobalAppData.instance.JoinClan(id, JoinClanCallback);
    }

    private void JoinClanCallback(bool bSuccess)
    {
        if (bSuccess)
        {
            Initialise();
        }
        else
        {
            selectClan.gameObject.SetActive(false);
            PopupData pd = new PopupData();
            pd.bCancel = false;
            pd.headerText = StringUtility.GetLocalizedString("Err_header");
            pd.bodyText = StringUtility.GetLocalizedString("unableToJoinClan");
            pd.callback = null;
            UIManager.instance.ShowPopup(pd);
        }
    }

    private void EditClanCallback(bool bSuccess)
    {
        // Unlike create and join failures, an edit failure hides no popup before showing the
        // error.
        if (bSuccess)
        {
            Initialise();
        }
        else
        {
            PopupData pd = new PopupData();
            pd.bCancel = false;
            pd.headerText = StringUtility.GetLocalizedString("Err_header");
            pd.bodyText = StringUtility.GetLocalizedString("unableToEditClan");
            pd.callback = null;
            UIManager.instance.ShowPopup(pd);
        }
    }

    public void LeaveClan()
    {
        PopupData pd = new PopupData();
        // bCancel is true here, unlike the error popups, and the answer is passed to
        // leaveClanConfirmationCallback.
        pd.bCancel = true;
        pd.headerText = StringUtility.GetLocalizedString("confirm");
        pd.bodyText = StringUtility.GetLocalizedString("leaveClan");
        pd.callback = leaveClanConfirmationCallback;
        UIManager.instance.ShowPopup(pd);
    }

    private void leaveClanConfirmationCallback(bool bConfirm)
    {
        if (bConfirm)
        {
            // The info popup is closed right after the request is sent, without waiting for its
            // result.
            GlobalAppData.instance.LeaveClan(LeaveClanCallback);
            clanInfoPopup.gameObject.SetActive(false);
        }
    }

    private void LeaveClanCallback(bool bSuccess)
    {
        if (bSuccess)
        {
            Initialise();
        }
        else
        {
            PopupData pd = new PopupData();
            pd.bCancel = false;
            pd.headerText = StringUtility.GetLocalizedString("Err_header");
            pd.bodyText = StringUtility.GetLocalizedString("unableToLeaveClan");
            pd.callback = null;
            UIManager.instance.ShowPopup(pd);
        }
    }

    public void PostMessage()
    {
        string message = clanMessageIF.text;
        // Messages must be 3 to 120 characters inclusive; for example "hi" (2) or a 121-character
        // text shows the error popup and nothing is sent.
        if (message.Length < 3 || message.Length > 120)
        {
            PopupData pd = new PopupData();
            pd.bCancel = false;
            pd.headerText = StringUtility.GetLocalizedString("Err_header");
            pd.bodyText = StringUtility.GetLocalizedString("unableToPostMessage");
            pd.callback = null;
            UIManager.instance.ShowPopup(pd);
        }
        else
        {
            GlobalAppData.instance.PostMessageToclan(message, MessagePostcallback);
        }
    }

    public void MessagePostcallback(bool bSuccess)
    {
        if (bSuccess)
        {
            // The input is cleared only on success, so a failed post keeps the typed text.
            clanMessageIF.text = string.Empty;
        }
        else
        {
            PopupData pd = new PopupData();
            pd.bCancel = false;
            pd.headerText = StringUtility.GetLocalizedString("Err_header");
            pd.bodyText = StringUtility.GetLocalizedString("unableToPostClanMessage");
            pd.callback = null;
            UIManager.instance.ShowPopup(pd);
        }
    }

    void RequestGift()
    {
        giftCardSelectionPopup.gameObject.SetActive(true);
        // The selection popup calls SendGiftRequest with the chosen item ID.
        giftCardSelectionPopup.Initialise(SendGiftRequest);
    }
    
    public void SendGiftRequest(string itemID)
    {
        GlobalAppData.instance.SendGiftRequest(itemID, GiftRequestCallback);
    }

    private void GiftRequestCallback(bool bSuccess)
    {
        if (bSuccess)
        {
            // The button is disabled at once; after the profile reloads, Initialise runs again
            // and, through InitialisePlayerClan, recomputes the button from the reloaded last
            // request time.
            UpdateRequestButton(true);
            AlmeliaUtility.ReloadProfile(() =>
            {
                Initialise();
            });
        }
        else
        {
            PopupData pd = new PopupData();
            pd.bCancel = false;
            pd.headerText = StringUtility.GetLocalizedString("Err_header");
            pd.bodyText = StringUtility.GetLocalizedString("unableToRequestClanCards");
            pd.callback = null;
            UIManager.instance.ShowPopup(pd);
        }
    }


    void ShowGlobalLadder()
    {
        globalClanLadderPopup.gameObject.SetActive(true);
        globalClanLadderPopup.Initialise();
    }

    /// <summary>
    /// Returns whether the gift cooldown has passed and, as a side effect, either clears the
    /// cooldown label or fills it with the remaining time.
    /// </summary>
    bool IsRequestable()
    {
        DateTime lastReqTime = GlobalAppData.MyProfile.GetLastClanGiftRequestDateTime(); 
        DateTime currentTime = GlobalAppData.instance.GetCorrectedLocalTime();

        TimeSpan diff = currentTime.Subtract(lastReqTime);
        int cooldownRequirementInMins = GlobalAppData.instance.globalVariableDictionary.cardRequestCooldown();
        // The cooldown is converted with integer division, so for example 90 minutes becomes 1
        // hour and a request is allowed after just over 1 hour.
        if (diff.TotalHours > cooldownRequirementInMins / 60)
        {
            //yes requestable
            CooldownTimerTF.text = String.Empty; 
            return true;
                     
        }
        else
        {
            // Example: a 480-minute cooldown with 2.5 hours elapsed gives hoursToWait (int)(8 -
            // 2.5) = 5 and minsToWait (int)((480 - 150) % 60) = 30, shown as "5h 30m".
            int hoursToWait = (int)((cooldownRequirementInMins / 60) - diff.TotalHours);
            int minsToWait = (int)((cooldownRequirementInMins - (diff.TotalHours * 60)) % 60);
            CooldownTimerTF.text = StringUtility.GetLocalizedString("clan_cardsRequestCooldown") + " " +
                hoursToWait.ToString() + "h " + minsToWait.ToString() + "m";
            return false;
        }
    }

    #region Limited interactability during frendly battle
    private void SetFriendlyBattleRequestInteractableState(bool newState)
    {
        SetButtonInteractableState(BtnFriendlyBattleReuqest, newState);
    }

    private void SetClanInfoBtntInteractableState(bool newState)
    {
        SetButtonInteractableState(BtnClanInfo, newState);
    }
    private void SetButtonInteractableState(Button btn, bool newState)
    {
        btn.interactable = newState;
    }
    #endregion

    void OnDestroy()
    {
        // The null check avoids touching GameManager when its instance is already gone.
        if ( GameManager.Instance != null)
        {
            GameManager.Instance.OnFriendlyBattleConfigChanged -= SetOnlyAllowLimitedUIInteractability;
        }
    }
}
