using System;
using GooglePlayGames;
using UnityEngine;
using Zaltavik;

/// <summary>
/// Google Play Games sign-in. The callback receives a successful LoginResult once the player is
/// signed in, and null when sign-in failed or was cancelled.
/// </summary>
public static class GoogleLoginManager
{
    public static bool IsConnected()
    {
        return PlayGamesPlatform.Instance.IsAuthenticated();
    }

    /// <param name="isSilent">Try without showing the sign-in UI.</param>
    /// <param name="isStartup">Called from the app start (logged only).</param>
    public static void GoogleLogin(bool isSilent, bool isStartup, Action<LoginResult> callback)
    {
        if (IsConnected())
        {
            callback(new LoginResult() { success = true, errorType = LoginErrorType.E_Success });
            return;
        }

        PlayGamesPlatform.Instance.Authenticate((bool success) =>
        {
            Debug.Log("GoogleLoginManager: sign-in " + (success ? "succeeded" : "failed") + (isStartup ? " at start" : string.Empty));
            callback(success ? new LoginResult() { success = true, errorType = LoginErrorType.E_Success } : null);
        }, isSilent);
    }
}
