namespace Zaltavik
{
    /// <summary>
    /// HTTP layer behind AlmeliaAPI: sends a RequestContainer to its FullUrl and runs its callbacks.
    /// </summary>
    public interface IAlmeliaHttp
    {
        void InitializeHttp();

        /// <summary>
        /// The session ticket of the last successful login, or null before it.
        /// </summary>
        string GetAuthKey();

        void MakeApiCall(RequestContainer reqContainer);
    }
}
