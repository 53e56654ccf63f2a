/*
 * Runs the main menu. Awake registers the first instance, turns off multi-touch and shows the
 * loading overlay. Start waits briefly, then opens the maintenance popup, the update popup or
 * username entry, or starts the UI. Username entry leads through a profile reload and a closing
 * tutorial talking head before StartUI runs, and StartUI sets up the header, cameras, commander
 * and arena popups and every screen before hiding the overlay. Other code uses the static instance
 * to block input, add header currency, navigate screens, show popups and toggle tutorial
 * highlights, and the first screens clicked are recorded for analytics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ConditionalTutorialAnimHandler
{
    [SerializeField] public string id;
    [SerializeField] public GameObject anim;
}

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Only the first UIManager to wake is stored, and OnDestroy sets this back to null whichever
    /// instance is destroyed.
    /// </summary>
    public static UIManager instance = null;     
    /// <summary>Screens by ScreenHandlerBase.Index; the loot box slots are on the middle (fight) screen.</summary>
    public enum Screen { End_Lootbox_ScreenHandler = 0 }

    /// <summary>
    /// Set while the new commander popup is open and cleared by its callback.
    /// </summary>
    public bool bShowingCommanderPopup { get; private set; }
    /// <summary>
    /// Set while the arena rank-up popup is open and cleared by its callback.
    /// </summary>
    public bool bShowingArenaPopup { get; private set; }

    [SerializeField]
    private GameObject loadingOverlay;
    [SerializeField]
    private MenuScreenScrollManager screenNavigationManager;
    [SerializeField]
    private ScreenHandlerBase[] screens;
    [SerializeField]
    private HeaderHandler headerInstance;
    [SerializeField]
    private GameObject footer;
    [SerializeField]
    private PopupManager popupManager;
    /// <summary>
    /// Names of the first screens clicked, loaded lazily from PlayerPrefs by
    /// ScreenClickedAnalytics.
    /// </summary>
    List<string> firstButtonsClicked;
    [SerializeField]
    private EnterNamePopup usernameEntryPopup;
    [SerializeField]
    private Camera BackgroundCamera;
    [SerializeField]
    private Camera MainCamera;
    [SerializeField]
    private RaycastBlockerHandler RaycastBlocker;
    [SerializeField]
    private GameObject FooterBlocker;
    [SerializeField]
    private CommanderInfoPopupHandler newCommanderPopup;
    [SerializeField]
    private GameObject playerLevelUpPopup;
    [SerializeField]
    private ArenaUpPopupHandler arenaUpPopupHandler;
    [SerializeField]
    private PlayerProfilePopup playerProfilePopup;

    [SerializeField]
    private RectMask2D RectMast;
    
    [SerializeField]
    List<ConditionalTutorialAnimHandler> conditionalTutorialAnims;

    [SerializeField]
    TalkingHeadUIPopupHandler endOfNUFTalkingHead;

    /// <summary>
    /// OnButtonPressed compares against this, so pressing the current screen's button does nothing.
    /// </summary>
    public int currentActiveScreen = 0;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        Input.multiTouchEnabled = false;
        
        // The overlay stays up until StartUI hides it, so the maintenance and update paths leave
        // it shown.
        ToggleScreenOverlay(true);
    }

    private IEnumerator Start()
    {
        GameManager.Instance.FireOnMenuLoaded();

        RectMast.enabled = true;

        //If no profile data there, we need to wait for it to be set; one frame's wait generally enough

        yield return new WaitForSeconds(0.1f);

        // Checked in priority order; only the last branch starts the UI directly, while name entry
        // starts it later through EnterNameCallback.
        if (BackendManager.IsRunningMaintenance)
        {
            AlmeliaUtility.OpenMaintenancePopup();
        }
        else if (BackendManager.IsUpdateAvailable)
        {
            AlmeliaUtility.OpenUpdatePopup();
        }
        else if (string.IsNullOrEmpty(GlobalAppData.instance.playerProfile.username))
        {
            usernameEntryPopup.Initialise(EnterNameCallback);
        }
        else
        {
            StartUI();
        }

        // Registered after the branch above, so a return from pause restarts the app whichever
        // path was taken; OnDestroy removes it.
        GlobalAppData.instance.SetAppReturnFromPauseAction(
            delegate
            {
                AlmeliaUtility.RestartApp(false);
            }, -1.0f);

        yield return null;
    }

    void StartUI()
    {
        // The current hand is taken from the stored active deck before the header and screens are
        // initialised.
        GlobalAppData.instance.playerProfile.currentHand = GlobalAppData.instance.activeDeckIndex;

        headerInstance.Initialise();

        SetCameraActivationState(true);

        EnableUI();

        TestForNewCommander();
        
        GlobalAppData.instance.updateArenaLevel();

        TestForArenaChange();

        InitialiseScreens();

        ToggleScreenOverlay(false);
    }

    void OnDestroy()
    {
        instance = null;
        if(GlobalAppData.instance)
        {
            GlobalAppData.instance.SetAppReturnFromPauseAction(null, -1.0f);
        }
    }

    private void TestForNewCommander()
    {
        // A null or empty id means there is no new commander. Otherwise the popup opens, and the
        // id is cleared and saved so the same id does not open it again.
        if(GlobalAppData.instance.playerProfile.NewCommanderId != null && GlobalAppData.instance.playerProfile.NewCommanderId != string.Empty)
        {
            bShowingCommanderPopup = true;
            CommanderData data = GlobalAppData.instance.commanderDataDictionary[GlobalAppData.instance.playerProfile.NewCommanderId];
            newCommanderPopup.Initialise(data, NewCommanderCallback, true);
            newCommanderPopup.gameObject.SetActive(true);
            GlobalAppData.instance.playerProfile.NewCommanderId = string.Empty;
            GlobalAppData.instance.SaveProfileToServer(null);
        }
        else
        {
            bShowingCommanderPopup = false;
        }
    }

    private void NewCommanderCallback(string id)
    {
        bShowingCommanderPopup = false;
    }

    private void TestForArenaChange()
    {
        // The rank-up flag is consumed here, so the popup appears once per rank-up.
        if (GlobalAppData.instance.arenaRankedUp)
        {
            bShowingArenaPopup = true;
            openArenaUpPopup();
            GlobalAppData.instance.arenaRankedUp = false;
        }
        else
        {
            bShowingArenaPopup = false;
        }
    }

    public void openPlayerLevelUpPopup()
    {
        playerLevelUpPopup.gameObject.SetActive(true);
    }

    private void openArenaUpPopup()
    {
        arenaUpPopupHandler.gameObject.SetActive(true);
        // Arena levels are treated as 1-based, so level 3 reads arenaDataList[2].
        arenaUpPopupHandler.Initialise(GlobalAppData.instance.arenaDataList[GlobalAppData.instance.getArenaLevel()-1], ArenaPopupCallback);
    }

    private void ArenaPopupCallback()
    {
        bShowingArenaPopup = false;
    }

    public void SetUIInteractionState(bool newState, bool showSpinner = true)
    {
        // Inverted: making the UI interactive hides the raycast blocker, and false shows it, with
        // the spinner by default.
        RaycastBlocker.SetShowState(!newState, showSpinner);
    }

    public void SetFooterInteractableState(bool newState)
    {
        // Making the footer non-interactive shows its blocker and also stops screen dragging; true
        // reverses both.
        FooterBlocker.SetActive(!newState);
        SetAllowDragging(newState);
    }

    public void SetHeaderInteractableState(bool newState)
    {
        headerInstance.SetInteractableState(newState);
    }

    private void SetAllowDragging(bool newState)
    {
        screenNavigationManager.SetAllowDragging(newState);
    }

    /// <summary>
    /// Loads the profile again after name entry, then shows the closing tutorial line before the
    /// menu opens. On failure the app restarts.
    /// </summary>
    private void EnterNameCallback(bool bSuccess)
    {
        // When name entry reports failure, no branch runs and the UI is not started from here.
        if (bSuccess)
        {
            GlobalAppData gApp = GlobalAppData.instance;
            BackendManager backendManager = GlobalAppData.instance.GetBackendManager();
            backendManager.GetUserData((bool success, ProfileData profile) =>
             {
                 if (success)
                 {
                     // The reloaded profile replaces the cached one before the talking head runs;
                     // OnNUFComplete then starts the UI.
                     gApp.playerProfile = profile;

                     endOfNUFTalkingHead.Initialise("tut_end", OnNUFComplete);
                 }
                 else
                 {
                     AlmeliaUtility.RestartApp(false);
                 }
             });
        }
    }

    private void OnNUFComplete()
    {
        StartUI();
    }

    public void SetCameraActivationState(bool newActivationState)
    {
        BackgroundCamera.gameObject.SetActive(newActivationState);
        MainCamera.gameObject.SetActive(newActivationState);
    }

    public void HideUI(bool bHideHeader = false, bool bHideFooter = false)
    {
        //Destroying or deactivating cameras on the backend screen are possible alternatives; but difficulties in 
        //checking when the screens here are set active / inactive causes them to come back on

        screenNavigationManager.gameObject.SetActive(false);

        // The screen navigation root is always hidden, but header and footer hide only when their
        // flags are true, so HideUI() with defaults keeps both visible.
        headerInstance.gameObject.SetActive(!bHideHeader);
        footer.SetActive(!bHideFooter);
    }

    public void EnableUI()
    {
        // Undoes HideUI by showing the navigation, header and footer together.
        screenNavigationManager.gameObject.SetActive(true);
        headerInstance.gameObject.SetActive(true);
        footer.SetActive(true);
    }

    public void ConditionalTutorialCheck(string cmd)
    {
        foreach(ScreenHandlerBase screen in screens)
        {
            // Only the first screen with Index 0 receives the command.
            if(screen.Index == 0)
            {
                screen.ExternalConditionalButtonCheck(cmd);
                break;
            }
        }
    }

    void InitialiseScreens()
    {
        foreach (ScreenHandlerBase screen in screens)
        {
            // Every screen is initialised before the navigation manager's Setup runs.
            screen.Initialise();
        }

        screenNavigationManager.Setup();
    }

    public void ReinitialiseScreen(int index)
    {
        foreach (ScreenHandlerBase screen in screens)
        {
            // Calls OnScreenActivate, not Initialise, on the first screen with the given index; if
            // none matches, nothing happens.
            if (screen.Index == index)
            {
                screen.OnScreenActivate();
                break;
            }
        }
    }

    public void ReInitialiseDeckScreen()
    {
        foreach (ScreenHandlerBase screen in screens)
        {
            // Initialises every screen that is a DeckScreenHandler, not just the first one.
            if (screen is DeckScreenHandler)
            {
                screen.Initialise();
            }
        }
    }

    /// <summary>
    /// The Update methods add to the header without a start position, while the Give methods also
    /// pass one.
    /// </summary>
    public void UpdateHeaderXP(int newXP)
    {
        headerInstance.AddXP(newXP);
    }

    public void GiveHeaderXP(int newXP, Vector2 startPos)
    {
        headerInstance.AddXP(newXP, startPos);
    }

    public void UpdateHeaderSC(int sc)
    {
        headerInstance.AddSC(sc);
    }

    public void GiveHeaderSC(int sc, Vector2 startPos)
    {
        headerInstance.AddSC(sc, startPos);
    }

    public void UpdateHeaderHC(int hc)
    {
        headerInstance.AddHC(hc);
    }

    public void GiveHeaderHC(int hc, Vector2 startPos)
    {
        headerInstance.AddHC(hc, startPos);
    }

    public void RefreshHeader()
    {
        headerInstance.Initialise();
    }
    
    public void OnButtonPressed(int index)
    {
        // A press on the already active screen's button is ignored. Index -2 also clears the store
        // highlight and index 1 the clan highlight, each for good.
        if (index != currentActiveScreen)
        {
            screenNavigationManager.OnNavigationButtonPressed(index, false);

            if (index == -2)
            {
                setStoreHighlight(false);
            }

            if (index == 1)
            {
                setClanHighlight(false);
            }
        }
    }

    public void ToggleScreenOverlay(bool bActive)
    {
        loadingOverlay.gameObject.SetActive(bActive);
    }

    public void ShowPopup(PopupData data)
    {
        popupManager.AddPopup(data);
    }

    public void ScreenClickedAnalytics(string screenName)
    {
        // On first use the list is rebuilt from the colon-separated PlayerPrefs string.
        if(firstButtonsClicked == null)
        {
            firstButtonsClicked = new List<string>();
            string currentString = PlayerPrefs.GetString("firstButtonsClicked");
            firstButtonsClicked = getListForString(currentString);
        }

        if (firstButtonsClicked.Count >= 20)
        {
            //Each person has 20 clicks and we're done;
            //Its generally the first hour of a player's gameplay, so they should be setup with their defaults hopefully.
            return;
        }
        Debug.Log("Clicked: " + screenName);
        firstButtonsClicked.Add(screenName);

        // Each recorded click sends the whole list so far, then saves it locally.
        BackendAPIWrapper.SendPlayerBehaviorData(new Zaltavik.PlayerBehaviorRequest { firstButtonsClicked = firstButtonsClicked });

        PlayerPrefs.SetString("firstButtonsClicked", getStringForList(firstButtonsClicked));
    }

    string getStringForList(List<string> list)
    {
        string theString = string.Empty;

        //: is our split character
        for (int i = 0; i < list.Count; i++)
        {
            // Puts ':' between entries, so [a, b, c] becomes "a:b:c", which getListForString
            // splits back.
            theString += list[i];
            if (i < list.Count-1)
            {
                theString += ":";
            }
        }
        return theString;
    }

    List<string> getListForString(string listString)
    {
        string[] list = listString.Split(':');

        List<string> newList = new List<string>(list);

        return newList;
    }

    public void GetAndShowPlayerProfileForName(string username, Action successCallback)
    {
        // On success the profile popup is shown and then successCallback runs; the error callback
        // is empty, so on failure neither happens.
        BackendManager.Instance.GetPlayerData(username,
            PlayerSearchType.ByName,
            successCallback: delegate (ProfileData receivedProfile, ClanInfo clanInfo, bool isOwnProfile)
            {
                UIManager.instance.ShowPlayerProfilePopup(receivedProfile, clanInfo, isOwnProfile);

                successCallback.Invoke();
            },
            errorCallback: delegate (string errorMsg)
            {
               
            });
    }
    
    public void GetAndShowPlayerProfileForId(string playerId, Action successCallback)
    {
        // Same as the name lookup, but searches by player id.
        BackendManager.Instance.GetPlayerData(playerId,
            PlayerSearchType.ByID,
            successCallback: delegate (ProfileData receivedProfile, ClanInfo clanInfo, bool isOwnProfile)
            {
                UIManager.instance.ShowPlayerProfilePopup(receivedProfile, clanInfo, isOwnProfile);

                successCallback.Invoke();
            },
            errorCallback: delegate (string errorMsg)
            {

            });
    }

    public void ShowPlayerProfilePopup(ProfileData profile, ClanInfo clanInfo, bool isLocalProfile)
    {
        playerProfilePopup.Initialise(profile, clanInfo, isLocalProfile);
    }

    public void GotToStoreAndViewCurrencyBundles()
    {
        GlobalAppData.instance.bScrollToCurrency = true;
        // The currency flag is set before navigating to -2, the same index that clears the store
        // highlight in OnButtonPressed.
        screenNavigationManager.OnNavigationButtonPressed(-2, true);
    }

    public void ToggleTutorialAnimForID(string id, bool bActive)
    {
        foreach (ConditionalTutorialAnimHandler anim in conditionalTutorialAnims)
        {
            // Every entry is set: entries whose id matches are shown when bActive is true and all
            // others are hidden, so false hides them all.
            anim.anim.SetActive((id == anim.id) && bActive);
        }
    }

    [SerializeField] GameObject storeHighlight;
    bool storeGotAlreadyClicked = false;
    public void setStoreHighlight(bool setTo)
    {
        // Once the highlight has been turned off it stays off, and later calls, including true,
        // are ignored.
        if (!storeGotAlreadyClicked)
        {
            storeHighlight.SetActive(setTo);
            if (!setTo)
            {
                storeGotAlreadyClicked = true;
            }
        }
    }

    [SerializeField] GameObject clanHighlight;
    bool clanGotAlreadyClicked = false;
    public void setClanHighlight(bool setTo)
    {
        // Latches the same way as setStoreHighlight.
        if (!clanGotAlreadyClicked)
        {
            clanHighlight.SetActive(setTo);
            if (!setTo)
            {
                clanGotAlreadyClicked = true;
            }
        }
    }
}
