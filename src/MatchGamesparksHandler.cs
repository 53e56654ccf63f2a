/*
 * After the players are created, sends a pre-match trophy update to the backend when the match
 * type is neither single player nor challenge and tournament settings are off.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class MatchGamesparksHandler : MonoBehaviour {

	// Use this for initialization
	void Start () {
        Level.Instance.OnPlayersCreated += Setup;

    }

    private void Setup()
    {
        // Each flag is the negation of its check: the first and third are true when the match is
        // not of that type, and the second is true when tournament settings are off.
        bool isSinglePlayer = !(GameManager.Instance.CurrentMatchConfig.MatchType == MatchType.SinglePlayer);
        bool isTutorial = !GameManager.Instance.CurrentMatchConfig.UseTournamentSettings;
        bool isPvPChallenge = !(GameManager.Instance.CurrentMatchConfig.MatchType == MatchType.Challenge);

        if (isSinglePlayer && isTutorial && isPvPChallenge)
        {
            BackendManager.Instance.PreMatchTrophyUpdate(GameManager.Instance.CurrentMatchConfig.EnemyInfo.Trophies, GameManager.Instance.CurrentMatchConfig.MatchType);
        }
    }
}
