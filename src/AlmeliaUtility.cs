using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// App-wide helpers: reloading the profile or currencies from the backend, reloading the scene,
/// the maintenance and update popups, and restarting the app from the splash scene.
/// </summary>
public static class AlmeliaUtility
{
    /// <summary>
    /// Fetches the profile again, stores it and refreshes the menu header. The callback runs only
    /// when the profile arrived.
    /// </summary>
    public static void ReloadProfile(Action callback)
    {
        GlobalAppData appData = GlobalAppData.instance;
        appData.GetBackendManager().GetUserData((bool success, ProfileData profile) =>
        {
            if (!success || profile == null)
            {
                return;
            }

            appData.playerProfile = profile;
            if (UIManager.instance != null)
            {
                UIManager.instance.RefreshHeader();
            }
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// Fetches the currency balances and writes them into the current profile.
    /// </summary>
    public static void ReloadCurrencies()
    {
        GlobalAppData appData = GlobalAppData.instance;
        appData.GetBackendManager().GetCurrencies((bool success, CurrencyData currencies) =>
        {
            if (!success || currencies == null || appData.playerProfile == null)
            {
                return;
            }

            appData.playerProfile.softCurrency = currencies.sc;
            appData.playerProfile.hardCurrency = currencies.hc;
            appData.playerProfile.xp = currencies.xp;
            appData.playerProfile.trophies = currencies.trophies;
            if (UIManager.instance != null)
            {
                UIManager.instance.RefreshHeader();
            }
        });
    }

    public static void ReloadCurrentScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// The game cannot be played during maintenance; confirming restarts the app.
    /// </summary>
    public static void OpenMaintenancePopup()
    {
        ShowBlockingPopup("Popup_MaintenanceHeader", "Popup_MaintenanceBody");
    }

    /// <summary>
    /// A newer version is required; confirming restarts the app.
    /// </summary>
    public static void OpenUpdatePopup()
    {
        ShowBlockingPopup("Popup_UpdateHeader", "Popup_UpdateBody");
    }

    private static void ShowBlockingPopup(string headerKey, string bodyKey)
    {
        PopupData popup = new PopupData();
        popup.bCancel = false;
        popup.headerText = StringUtility.GetLocalizedString(headerKey);
        popup.bodyText = StringUtility.GetLocalizedString(bodyKey);
        popup.callback = (bool ok) => RestartApp(false);

        if (UIManager.instance != null)
        {
            UIManager.instance.ShowPopup(popup);
        }
        else
        {
            SystemPopup systemPopup = UnityEngine.Object.FindObjectOfType<SystemPopup>();
            if (systemPopup != null)
            {
                systemPopup.ShowPopup(true, popup.headerText, popup.bodyText);
            }
            else
            {
                Debug.LogError("AlmeliaUtility: no popup to show " + headerKey);
            }
        }
    }

    public static void RestartApp()
    {
        RestartApp(false);
    }

    /// <summary>
    /// Goes back to the splash scene (build index 0), which logs in again. A full restart (after
    /// switching accounts) also destroys the kept app data, so it is loaded afresh.
    /// </summary>
    public static void RestartApp(bool fullRestart)
    {
        Time.timeScale = 1f;
        if (fullRestart && GlobalAppData.instance != null)
        {
            UnityEngine.Object.Destroy(GlobalAppData.instance.gameObject);
        }
        SceneManager.LoadScene(0);
    }
}
