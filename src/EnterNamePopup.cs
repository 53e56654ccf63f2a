/*
 * Collects a player name. OnEditComplete validates the input and records the result. SetPlayerName
 * then either saves the name to the profile on the server, or clears the field and shows an error
 * popup. When the save succeeds, the stored callback runs once with true and is cleared, the popup
 * hides, and an analytics step is posted; when it fails, only the confirm button is re-enabled.
 * Initialise stores the callback and re-enables the button before use.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class EnterNamePopup : MonoBehaviour
{
    private Action<bool> callback = null;

    [SerializeField]
    private InputField input;
    [SerializeField]
    private Button nameConfirmButton;

    /// <summary>
    /// Only OnEditComplete sets this, and it starts false, so a submit before any edit has been
    /// checked is rejected.
    /// </summary>
    private bool bRegexPass = false;

    public void Initialise(Action<bool> callback)
    {
        this.callback = callback;
        nameConfirmButton.interactable = true;
        gameObject.SetActive(true);
    }

    [SerializeField]
    private string termsOfServiceURL = "http://www.gamestudio.example/terms-of-service/";
    public void ShowTermsOfService()
    {
        Application.OpenURL(termsOfServiceURL);
    }

    public void OnEditComplete()
    {
        string text = input.text;
        // Reset first so that a failed check never keeps an earlier pass.
        bRegexPass = false;

        // Passes when the name is not empty and no character outside ASCII letters and digits is
        // found.
        if (text.Length > 0 && !Regex.IsMatch(text, @"[^a-zA-Z0-9]"))
        {
            bRegexPass = true;
        }
    }

    public void SetPlayerName()
    {
        if (bRegexPass)
        {
            string name = input.text;

            // Disabled during the save to prevent duplicate submissions; re-enabled on failure
            // or when the popup is initialised again.
            nameConfirmButton.interactable = false;

            // The name is written into the local profile before the save result is known, and it
            // stays there if the save fails.
            GlobalAppData.instance.playerProfile.username = name;
            GlobalAppData.instance.SaveProfileToServer(OnProfileSaveComplete);
        }
        else
        {
            // The field is cleared in either case, but the error popup appears only when a
            // UIManager instance exists.
            input.text = string.Empty;
            if (UIManager.instance != null)
            {
                PopupData popup = new PopupData();
                popup.bCancel = false;
                popup.callback = null;
                popup.headerText = StringUtility.GetLocalizedString("Err_header");
                popup.bodyText = StringUtility.GetLocalizedString("Err_wrongPlayerName");
                UIManager.instance.ShowPopup(popup);
            }
        }
    }

    void OnProfileSaveComplete(bool bSuccess)
    {
        if (bSuccess)
        {
            if (callback != null)
            {
                callback(true);
            }
            // Cleared after use, so a later successful save does not call it again unless
            // Initialise stores a new one.
            callback = null;
            gameObject.SetActive(false);

            GlobalAnalyticsManager.PostMenuNewUserFlow(8, 1);
        }
        else
        {
            nameConfirmButton.interactable = true;
        }
    }
}
