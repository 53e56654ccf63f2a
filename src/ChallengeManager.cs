using System;
using System.Collections.Generic;

/// <summary>
/// Keeps the player's current challenge and free challenge list as the backend last reported them.
/// </summary>
public class ChallengeManager
{
    /// <summary>
    /// Set when the backend reports that the current challenge has ended.
    /// </summary>
    public static bool ChallengeEnded { get; set; }

    private CurrentChallengeEvent currentChallenge;
    private List<string> freeChallengeList;
    private bool hasData;

    /// <summary>
    /// Hands the current challenge (null when none) to the callback. With refresh, or before the
    /// first answer, it is fetched from the backend first; otherwise the kept one is used.
    /// </summary>
    public void GetCurrentChallenge(bool refresh, Action<CurrentChallengeEvent> callback)
    {
        if (!refresh && hasData)
        {
            callback(currentChallenge);
            return;
        }

        BackendManager.Instance.GetMyChallenge((CurrentChallengeEvent challenge, List<string> freeChallenges) =>
        {
            currentChallenge = challenge;
            freeChallengeList = freeChallenges;
            hasData = true;
            callback(currentChallenge);
        });
    }

    /// <summary>
    /// The current challenge as last fetched, or null.
    /// </summary>
    public CurrentChallengeEvent GetCurrentChallenge()
    {
        return currentChallenge;
    }

    /// <summary>
    /// Ids of the challenges the player may join for free, as last fetched; null when none.
    /// </summary>
    public List<string> GetFreeChallengeList()
    {
        return freeChallengeList;
    }
}
