// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform). Sign-in service: no player is
// ever signed in here, so there is no access token.
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

        public static PlayGamesPlatform Instance => instance;

        /// <summary>Empty: not signed in.</summary>
        public string GetAccessToken() => string.Empty;
    }
}
