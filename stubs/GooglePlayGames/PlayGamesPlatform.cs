// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform). Sign-in service: no player is
// ever signed in here; Authenticate answers "not signed in" and there is no access token.
using System;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

        public static PlayGamesPlatform Instance => instance;

        public bool IsAuthenticated() => false;

        /// <summary>Calls back with false: not signed in.</summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            callback?.Invoke(false);
        }

        /// <summary>Empty: not signed in.</summary>
        public string GetAccessToken() => string.Empty;
    }
}
