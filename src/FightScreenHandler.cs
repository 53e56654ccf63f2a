/*
 * Runs the main fight menu. Start subscribes to the battle box reload event and to multiplayer
 * match availability, and starts GameManager's availability check; OnDestroy undoes all three.
 * Initialise fills the profile, loot crate, arena name, challenge button and loot box inventory,
 * queues the conditional tutorial, checks for an active ban and may open the challenges popup
 * once. Menu buttons go through OnButtonPressed, which an active conditional tutorial can block,
 * and bStartingGame stops a second scene load or match start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class FightScreenHandler : ScreenHandlerBase
{
    [SerializeField] private ProfileInfoHandler profileDisplay;
    [SerializeField] private Text arenaNameTF;
    [SerializeField] private LadderPopupHandler ladderPopup;
    [SerializeField] private NewsPopupHandler newsPopup;
    [SerializeField] private AchievementPopupHandler achievementPopup;

    [SerializeField] private LootCrateDisplayHandler lootCrateDisplay;
    [SerializeField] private GameObject optionsPopup;
    [SerializeField] private Text inboxMessageCounterTF;
    public GameObject SeekerIndicator;

    public CanvasGroup CG_Multiplayer;
    
    /// <summary>
    /// Set when a campaign or multiplayer start begins and reset only in Start, so repeated presses
    /// in this instance do nothing.
    /// </summary>
    private bool bStartingGame;

    [SerializeField] private ChallengeButtonHandler challengeButton;
    [SerializeField] private ChallengesPopupHandler challengesPopup;
    [SerializeField] private LootboxInventoryHandler lootBoxInventory;

    void Start()
    {
        bStartingGame = false;
        SetupForMultiplayer();
        UpdateInboxStatus();
        UpdateAchievementIndicator();
        LootCrateDisplayHandler.OnReloadBattleBox += UpdateInboxStatus;
    }

    public override void Initialise()
    {
        base.Initialise();
        profileDisplay.Initialise();
        lootCrateDisplay.Initialise();

        arenaNameTF.gameObject.SetActive(true);
        // For example, arena level 3 gives the label "Arena 3".
        arenaNameTF.text = "Arena " + GlobalAppData.instance.getArenaLevel();

        ConditionalTutorialInitialise();

        //Initialise challenge button here based on time
        challengeButton.Initialise(ChallengeButtonClick);

        //Initialise lootBoxInventory here
        lootBoxInventory.Initialise();

        ProcessBan();

        if(GlobalAppData.instance.bOpenChallenges)
        {
            // The flag is cleared before opening, so the challenges popup opens once per time the
            // flag is set.
            GlobalAppData.instance.bOpenChallenges = false;
            if(challengesPopup != null)
            {
                challengesPopup.Initialise();
            }
        }
    }

    private void ConditionalTutorialInitialise()
    {
        // Retries every half second while the commander or arena popup is shown, so the tutorial
        // is chosen only once both are gone; Invoke finds the method by its name string.
        if(UIManager.instance.bShowingCommanderPopup || UIManager.instance.bShowingArenaPopup)
        {
            Invoke("ConditionalTutorialInitialise", 0.5f);
            return;
        }

        string conditionString = "ct_001";
        // ct_002 is used when the first lucky box entry is non-null, otherwise ct_001.
        if(GlobalAppData.instance.playerProfile.luckyBoxInventory != null && GlobalAppData.instance.playerProfile.luckyBoxInventory.Count > 0 && GlobalAppData.instance.playerProfile.luckyBoxInventory[0] != null)
        {
            conditionString = "ct_002";
        }

        CheckForConditionalTutorial(conditionString);
    }

    public override void OnScreenActivate()
    {
        // The profile display is refreshed only when the clan status flag is set, and the flag is
        // then cleared.
        if(GlobalAppData.instance.bClanStatusChanged)
        {
            profileDisplay.Initialise();
            GlobalAppData.instance.bClanStatusChanged = false;
        }
        UpdateAchievementIndicator();
        //Initialise challenge button here based on time
        challengeButton.Initialise(ChallengeButtonClick);

        //Initialise lootBoxInventory here
        lootBoxInventory.Initialise();
    }

    void OnDestroy()
    {
        // The battle box event is static, so without this removal it would keep a reference to
        // this destroyed handler.
        LootCrateDisplayHandler.OnReloadBattleBox -= UpdateInboxStatus;
        if (GameManager.Instance != null)
        {
            GameManager.Instance.OnMultiplayerMatchAvailableStatusChanged -= HandleMultiplayerMatchAvailableStatusChanged;
            GameManager.Instance.StopCheckingForMPMatchAvailable();
        }
    }

    void SetupForMultiplayer()
    {
        CG_Multiplayer.alpha = 1.0f;
        CG_Multiplayer.interactable = true;


        GameManager.Instance.StartCheckingForMPMatchAvailable();
        // Each availability change toggles SeekerIndicator.
        GameManager.Instance.OnMultiplayerMatchAvailableStatusChanged += HandleMultiplayerMatchAvailableStatusChanged;
    }

    void UpdateInboxStatus()
    {
        StartCoroutine(UpdateInboxStatusCoroutine());
    }

    IEnumerator UpdateInboxStatusCoroutine()
    {
        // The inbox status is requested two seconds after each call.
        yield return new WaitForSeconds(2.0f);
        BackendManager.Instance.GetInboxStatus(InboxCallback);
        yield return null;
    }  

    void UpdateAchievementIndicator()
    {
        achievementPopup.ShowAchievementIndicator();
    }

    void InboxCallback(InboxStatus inbox)
    {
        // A missing label or null inbox leaves the badge unchanged.
        if (inboxMessageCounterTF == null || inbox == null)
        {
            return;
        }

        if (inbox.unreadCount > 0)
        {
            inboxMessageCounterTF.text = inbox.unreadCount.ToString();
            inboxMessageCounterTF.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            inboxMessageCounterTF.transform.parent.gameObject.SetActive(false);
        }
    }

    private void HandleMultiplayerMatchAvailableStatusChanged(bool newStatus)
    {
        SeekerIndicator.SetActive(newStatus);
    }

    public void OnStartSinglePlayer()
    {
        if (!bStartingGame)
        {
            UIManager.instance.ScreenClickedAnalytics("Map");
            bStartingGame = true;
            SceneManager.LoadScene("MissionMapScene");
        }
    }

    public void OnJoinGame()
    {
        if (!bStartingGame)
        {
            UIManager.instance.ScreenClickedAnalytics("MP");
            GameManager.Instance.StartMultiplayerMatch();
            bStartingGame = true;
            
            BackendManager gameDataLayer = GlobalAppData.instance.GetBackendManager();
            gameDataLayer.TouchMPStatus();
        }       
    }

    void ChallengeButtonClick(string challengeID)
    {
        OnButtonPressed("challenges");
    }

    public void OnButtonPressed(string cmd)
    {
        UIManager.instance.ScreenClickedAnalytics(cmd);
        // A running conditional tutorial can veto the command; any command it does not veto,
        // including an unknown one, reaches CompleteConditionalTutorial.
        if(currentConditionalTutorial != null)
        {
            if(!ConditionalTutorialButtonCheck(cmd))
            {
                return;
            }
        }

        switch (cmd)
        {
            case "news":
                newsPopup.Initialise();
                // Opening news hides the unread badge without requesting the inbox again.
                inboxMessageCounterTF.transform.parent.gameObject.SetActive(false);
                break;
            case "ladder":
                ladderPopup.Initialise();
                break;
            case "achievements":
                achievementPopup.Initialise();
                break;
            // "tournament" only records analytics and completes the tutorial step.
            case "tournament":
                break;
            case "options":
                optionsPopup.SetActive(true);
                break;
            case "profile":
                UIManager.instance.ShowPlayerProfilePopup(GlobalAppData.instance.playerProfile, GlobalAppData.instance.PlayerClanInfo, true);
                break;
            case "challenges":
                challengesPopup.Initialise();
                break;
            case "campaign":
                OnStartSinglePlayer();
                break;
            case "multiplayer":
                OnJoinGame();
                break;
        }
        CompleteConditionalTutorial(cmd);
    }

    private void ProcessBan()
    {
        GlobalAppData gd = GlobalAppData.instance;
        ProfileData pd = gd.playerProfile;

        if (!string.IsNullOrEmpty(pd.banUntil))
        {
            // DateTime.Parse throws FormatException for a text it cannot read; the ban end is
            // compared with server time, not device time.
            DateTime banUntil = DateTime.Parse(pd.banUntil);
            DateTime serverTime = gd.GetServerTime();
                       
            if (serverTime < banUntil)
            {
                //WE ARE STILL BANNED!
                PopupData popupUdata = new PopupData();

                string prettyTime = string.Format("{0} {1}", banUntil.ToShortDateString(), banUntil.ToShortTimeString());

                string message = string.Format(StringUtility.GetLocalizedString("Ban_message"), prettyTime);

                popupUdata.bCancel = false;
                popupUdata.bodyText = message;
                popupUdata.headerText = StringUtility.GetLocalizedString("Err_warning");
                popupUdata.callback = (ok) =>
                {
                    // Whatever the answer to the popup, the game quits 0.1 seconds later through
                    // an Invoke by method name.
                    Invoke("QuitGame", 0.1f);
                };
                UIManager.instance.ShowPopup(popupUdata);
            }
        }
    }

    private void QuitGame()
    {
        // Application.Quit has no effect when running in the Unity editor.
        Application.Quit();
    }
}
