/*
 * FBLogin chains on Init and asks for the three read permissions only once the SDK reports it is
 * initialised. Init calls back at once when initialisation already happened. FBLogout reports
 * false without touching the SDK if it was never initialised.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Facebook sign-in through the Facebook SDK. Every callback gets true on success and false
/// otherwise.
/// </summary>
public static class AlmeliaFacebookManager
{
    private static readonly List<string> ReadPermissions = new List<string>() { "public_profile", "email", "user_friends" };

    public static bool IsConnected()
    {
        return FB.IsInitialized && FB.IsLoggedIn;
    }

    public static void Init(Action<bool> callback)
    {
        if (FB.IsInitialized)
        {
            callback(true);
            return;
        }
        // The callback gets the SDK's own initialised flag once FB.Init finishes, so a failed
        // initialisation reports false.
        FB.Init(() => callback(FB.IsInitialized));
    }

    public static void FBLogin(Action<bool> callback)
    {
        Init((bool initialized) =>
        {
            if (!initialized)
            {
                callback(false);
                return;
            }

            FB.LogInWithReadPermissions(ReadPermissions, (ILoginResult result) =>
            {
                // A login counts only with a result, no error text, no cancel, and the SDK showing
                // a logged-in user.
                bool success = result != null && string.IsNullOrEmpty(result.Error) && !result.Cancelled && FB.IsLoggedIn;
                if (!success)
                {
                    Debug.Log("AlmeliaFacebookManager: login failed " + (result != null ? result.Error : string.Empty));
                }
                callback(success);
            });
        });
    }

    public static void FBLogout(Action<bool> callback)
    {
        if (!FB.IsInitialized)
        {
            callback(false);
            return;
        }
        FB.LogOut();
        // Success is read from FB.IsLoggedIn right after LogOut returns.
        callback(!FB.IsLoggedIn);
    }
}
