// Stand-in for the Facebook SDK for Unity: the game names the namespace Facebook.Unity only in a
// using line; its sign-in goes through the game's own AlmeliaFacebookManager.
namespace Facebook.Unity
{
    internal static class FacebookNamespace { }
}
