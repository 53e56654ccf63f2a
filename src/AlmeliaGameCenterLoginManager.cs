using System;
using UnityEngine;
using Zaltavik;

/// <summary>
/// Game Center sign-in through Unity's Social API. The callback receives a successful
/// LoginResult once the local user is authenticated, and null when that failed.
/// </summary>
public static class AlmeliaGameCenterLoginManager
{
    public static bool IsConnected()
    {
        return Social.localUser.authenticated;
    }

    /// <param name="isSilent">Try without showing the sign-in UI (Game Center decides itself).</param>
    /// <param name="isStartup">Called from the app start (logged only).</param>
    public static void Login(bool isSilent, bool isStartup, Action<LoginResult> callback)
    {
        if (IsConnected())
        {
            callback(new LoginResult() { success = true, errorType = LoginErrorType.E_Success });
            return;
        }

        Social.localUser.Authenticate((bool success) =>
        {
            Debug.Log("AlmeliaGameCenterLoginManager: sign-in " + (success ? "succeeded" : "failed") + (isStartup ? " at start" : string.Empty));
            callback(success ? new LoginResult() { success = true, errorType = LoginErrorType.E_Success } : null);
        });
    }
}
