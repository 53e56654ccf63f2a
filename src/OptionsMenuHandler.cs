/*
 * Drives the options menu: the sound toggle, social sign-ins, links, credits and language choice,
 * with buttons routed through the command strings given to OnButtonPressed. Awake locks the
 * Facebook button until its manager reports initialisation and selects the dropdown entry for the
 * stored language, while each OnEnable redraws the labels from PlayerPrefs and each manager's
 * connection state. Social actions disable their button and skip the immediate redraw, because
 * their results arrive later in callbacks that end in HandleSocialInteraction, which re-enables
 * the button and redraws. A language change saves the code and reloads the scene instead of
 * relabelling in place.
 */
using UnityEngine;
using UnityEngine.UI;
using Zaltavik;


public class OptionsMenuHandler : MonoBehaviour    
{
    [SerializeField]
    Text soundTF;
    [SerializeField]
    GameObject googleConnectUI;
    [SerializeField]
    Text googlePlayTF;
    [SerializeField]
    Button googlePlayButton;
    [SerializeField]
    GameObject gameCenterConnectUI;
    [SerializeField]
    Text gameCenterTF;
    [SerializeField]
    Button gameCenterButton;
    [SerializeField]
    Text facebookTF;
    [SerializeField]
    Button facebookButton;
    [SerializeField]
    Text showTF;
    [SerializeField]
    Text openTF;
    [SerializeField]
    Text contactTF;
    [SerializeField]
    GameObject creditsPopup;
    [SerializeField]
    Dropdown languageSelection;

    /// <summary>
    /// Mirror of the MuteSound preference with the opposite sense, so a stored 0 means true here;
    /// it is re-read on every refresh, so the toggle always starts from the saved value.
    /// </summary>
    bool soundOn;

	/// <summary>
	/// Opened with Application.OpenURL by the help, terms and discord commands; the mailto form
	/// hands the support address, subject and body to the device's mail client.
	/// </summary>
	const string supportURL = "mailto:support@game-studio.example?subject=support&body=Bug";
	const string termsOfServiceURL = "http://www.game-studio.example/terms-of-service/";
	const string discordURL = "https://discord.gg/exampleinvite";

	// Use this for initialization
	void Awake ()
    {
        // Facebook init is started before the language dropdown is set, and both run once per
        // object lifetime, unlike refresh, which runs on every enable.
        facebookButton.interactable = false;
        InitFacebook();
        InitializeLanguageSelection();
    }

    private void OnEnable()
    {
        // Redraws on every enable, so connection changes made elsewhere while the menu was hidden
        // show when it reopens.
        refresh();
    }

    /// <summary>
    /// Rebuilds every label from current state rather than cached values: localized captions, the
    /// sound caption from MuteSound, and the Facebook and Google Play captions from each manager's
    /// IsConnected. The Google connect block is forced visible each time, and Game Center labels
    /// are not touched here.
    /// </summary>
    void refresh()
    {
        showTF.text = StringUtility.GetLocalizedString("options_show");
        openTF.text = StringUtility.GetLocalizedString("options_open");
        contactTF.text = StringUtility.GetLocalizedString("options_contact");

        Debug.LogFormat("[SSLog] soundOn:{0}", soundOn);

        // MuteSound 0, or no key at all since GetInt then returns 0, counts as sound on; any other
        // stored number counts as off.
        soundOn = (PlayerPrefs.GetInt("MuteSound") == 0) ? true : false;
        soundTF.text = soundOn ? StringUtility.GetLocalizedString("options_turnOn") : StringUtility.GetLocalizedString("options_turnOff");
        // A connected Facebook account shows the disconnect caption, otherwise connect; Google
        // Play instead shows the achievements caption when connected, because pressing it then
        // opens the achievements view.
        facebookTF.text = AlmeliaFacebookManager.IsConnected() ? StringUtility.GetLocalizedString("options_disconnect") : StringUtility.GetLocalizedString("options_connect");

        googleConnectUI.SetActive(true);
        googlePlayTF.text = GoogleLoginManager.IsConnected() ? StringUtility.GetLocalizedString("options_show_socialavm") : StringUtility.GetLocalizedString("options_connect");
    }

    /// <summary>
    /// Leaves the button disabled until the manager's init callback fires; the callback enables it
    /// whatever isInitialized reports.
    /// </summary>
    void InitFacebook()
    {
        if (facebookButton)
        {
            facebookButton.interactable = false;
            AlmeliaFacebookManager.Init((bool isInitialized) =>
            {
                facebookButton.interactable = true;
            });
        }
    }

    /// <summary>
    /// Entry point for the menu buttons, keyed by fixed command strings; an unknown string matches
    /// no case and only triggers the redraw. The profile is fetched once up front, so the login
    /// callbacks below capture it and update that same object when they complete.
    /// </summary>
    public void OnButtonPressed(string cmd)
    {
        bool dontRefresh = false;
        ProfileData profile = GlobalAppData.instance.playerProfile;

        switch (cmd)
        {
            case "sound":
                // Flips, persists with 0 meaning sound on, then pauses or resumes the
                // AudioListener so the change is heard at once; the closing refresh updates the
                // caption.
                soundOn = !soundOn;
                PlayerPrefs.SetInt("MuteSound", soundOn? 0 : 1);
                AudioListener.pause = !soundOn;                
                break;
            case "googlePlay":
                googlePlayButton.interactable = false;
                // Skips the final refresh because the outcome is only known in the login callback,
                // and HandleSocialInteraction redraws then.
                dontRefresh = true;
                // When already connected, the button just opens the achievements view and is
                // re-enabled at once, with no callback involved.
                if (GoogleLoginManager.IsConnected())
                {
                    ShowSocialAchievement();
                    googlePlayButton.interactable = true;
                }
                else
                {
                    bool isSilentLogin = true;
                    // The callback may receive a null result, which every check below treats as
                    // failure.
                    GoogleLoginManager.GoogleLogin(isSilentLogin, false
                        , (LoginResult result) =>
                        {
                            if (result != null && result.success)
                            {
                                profile.isSocialAccount = true;
                            }

                            // A switch-account result bypasses HandleSocialInteraction and only
                            // shows a popup whose callback, confirmed or cancelled, sets the login
                            // method to Social and restarts the app, so the button is not
                            // re-enabled on this path.
                            if (result != null && result.errorType == LoginErrorType.E_SwitchAccount)
                            {
                                PopupData popUp = new PopupData();
                                popUp.headerText = StringUtility.GetLocalizedString("Error");
                                popUp.bodyText = StringUtility.GetLocalizedString("Popup_SwitchingAccount");
                                popUp.callback = (bool ok) => 
                                {
                                    BackendManager.CurrentLoginMethod = LoginMethodType.Social;
                                    AlmeliaUtility.RestartApp(true);
                                };

                                UIManager.instance.ShowPopup(popUp);
                            }
                            else
                            {
                                HandleSocialInteraction(SocialServiceType.GooglePlay, result != null ? result.success : false);
                            }
                        });
                }
                break;
            case "gameCenter":
                gameCenterButton.interactable = false;
                dontRefresh = true;
                if (AlmeliaGameCenterLoginManager.IsConnected())
                {
                    ShowSocialAchievement();
                    gameCenterButton.interactable = true;
                }
                else
                {
                    bool isSilentLogin = true;

                    AlmeliaGameCenterLoginManager.Login(isSilentLogin, false
                        , (LoginResult result) =>
                        {
                            // Here the profile flag follows errorType E_Success, while
                            // HandleSocialInteraction below is given result.success, so the two
                            // checks read different fields of the result.
                            if (result != null && result.errorType == LoginErrorType.E_Success)
                            {
                                profile.isSocialAccount = true;
                            }

                            if (result != null && result.errorType == LoginErrorType.E_SwitchAccount)
                            {
                                PopupData popUp = new PopupData();
                                popUp.headerText = StringUtility.GetLocalizedString("Error");
                                popUp.bodyText = StringUtility.GetLocalizedString("Popup_SwitchingAccount");
                                popUp.callback = (bool ok) => 
                                {
                                    BackendManager.CurrentLoginMethod = LoginMethodType.Social;
                                    AlmeliaUtility.RestartApp(true);
                                };

                                UIManager.instance.ShowPopup(popUp);
                            }
                            else
                            {
                                HandleSocialInteraction(SocialServiceType.GameCenter, result != null ? result.success : false);
                            }
                        });
                }
                break;
            case "facebook":
                facebookButton.interactable = false;
                dontRefresh = true;
                // Both branches call HandleSocialInteraction whatever success is, so the button
                // comes back after a failed logout or login too; only a success changes
                // isFacebookConnected.
                if (AlmeliaFacebookManager.IsConnected())
                {
                    AlmeliaFacebookManager.FBLogout((bool success) =>
                    {
                        if (success)
                        {
                            profile.isFacebookConnected = false;
                        }                        
                        HandleSocialInteraction(SocialServiceType.Facebook, success);
                    });
                }
                else
                {
                    AlmeliaFacebookManager.FBLogin((bool success) =>
                    {
                        if (success)
                        {
                            profile.isFacebookConnected = true;
                            // Runs only after a successful login and records the Facebook
                            // achievement before the shared handler redraws.
                            HandleSuccessfullFBLogin();
                        }
                        HandleSocialInteraction(SocialServiceType.Facebook, success);
                    });
                }
                break;
            case "credits":
                creditsPopup.SetActive(true);
                break;
            case "terms":
                Application.OpenURL(termsOfServiceURL);
                break;
            case "discord":
                Application.OpenURL(discordURL);
                break;
            case "help":
                Application.OpenURL(supportURL);
                break;
        }
        // Runs for sound, links, credits and unknown commands; the three social commands set
        // dontRefresh and redraw from their callbacks instead.
        if (!dontRefresh)
        {
            refresh();
        }
    }

    /// <summary>
    /// Maps the dropdown index to a language code in the same order InitializeLanguageSelection
    /// uses, and any index above 5 keeps the EN default. Nothing happens when the mapped code
    /// equals the current one, so selecting the active language again does not reload.
    /// </summary>
    public void OnLanguageChanged()
    {
        LanguageCode newLanguage = LanguageCode.EN;

        switch (languageSelection.value)
        {
            case 0: newLanguage = LanguageCode.EN; break;
            case 1: newLanguage = LanguageCode.DE; break;
            case 2: newLanguage = LanguageCode.FR; break;
            case 3: newLanguage = LanguageCode.IT; break;
            case 4: newLanguage = LanguageCode.ES; break;
            case 5: newLanguage = LanguageCode.RU; break;
        }

        if (newLanguage != GlobalAppData.instance.LocalisationID)
        {
            GlobalAppData.instance.LocalisationID = newLanguage;
            // Stored as the enum's integer and saved at once, so the choice survives the scene
            // reload that follows.
            PlayerPrefs.SetInt("LocalisationID", (int)newLanguage);
            PlayerPrefs.Save();

            AlmeliaUtility.ReloadCurrentScene();
        }
    }

    /// <summary>
    /// The inverse of OnLanguageChanged's mapping: a stored code outside the six listed selects
    /// entry 0, English. Skipped when no dropdown is assigned.
    /// </summary>
    void InitializeLanguageSelection()
    {
        if (languageSelection)
        {
            int option = 0;
            switch (GlobalAppData.instance.LocalisationID)
            {
                case LanguageCode.EN: option = 0; break;
                case LanguageCode.DE: option = 1; break;
                case LanguageCode.FR: option = 2; break;
                case LanguageCode.IT: option = 3; break;
                case LanguageCode.ES: option = 4; break;
                case LanguageCode.RU: option = 5; break;
                default: option = 0; break;
            }

            languageSelection.value = option;
        }
    }

    /// <summary>
    /// The FacebookLogin element is set to 1 before the backend update is called, so that update is
    /// made after the element holds the value.
    /// </summary>
    private void HandleSuccessfullFBLogin()
    {
        AchievementDataCollectorHandler.Instance.SetValueForElement("FacebookLogin", 1);
        AchievementDataCollectorHandler.Instance.UpdateBackendWithCollectedData();
    }

    /// <summary>
    /// Shared end of every social callback: re-enables that service's button and, for Google Play
    /// and Game Center only, makes Social the current login method on success. Facebook never
    /// changes the login method. It always finishes with refresh, the redraw the social commands
    /// skipped.
    /// </summary>
    private void HandleSocialInteraction(SocialServiceType serviceType, bool success)
    {
        switch (serviceType)
        {
            case SocialServiceType.GooglePlay:
                googlePlayButton.interactable = true;
                if (success)
                {
                    BackendManager.CurrentLoginMethod = LoginMethodType.Social;
                }
                break;
            case SocialServiceType.GameCenter:
                gameCenterButton.interactable = true;
                if (success)
                {
                    BackendManager.CurrentLoginMethod = LoginMethodType.Social;
                }
                break;
            case SocialServiceType.Facebook:
                facebookButton.interactable = true;
                break;
        }

        refresh();
    }

    /// <summary>
    /// Opens the platform achievements view through Unity's Social API; the Google Play and Game
    /// Center commands call it when already connected.
    /// </summary>
    public void ShowSocialAchievement()
    {
        Social.ShowAchievementsUI();
    }
}
