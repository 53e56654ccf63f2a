// Stand-in for Unity's Social API (Game Center / Google Play achievements): a sign-in service, so
// the local user is never signed in; reports fail and the achievements UI does not open.
using System;

namespace UnityEngine
{
    public static class Social
    {
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            callback?.Invoke(false);
        }

        public static void ShowAchievementsUI()
        {
            Debug.Log("Social.ShowAchievementsUI: no user signed in");
        }
    }
}
