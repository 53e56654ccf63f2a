/// <summary>
/// Fulfilled as soon as either player's BaseDestroyed flag is set; the result does not say which
/// player lost.
/// </summary>
public class MatchCond_PlayerBaseDestroyed : IMatchCondition {
    #region Public Methods

    public bool CheckIfFullfilled(Player player1, Player player2, int refValue1, int refValue2) {
        if (player1.BaseDestroyed || player2.BaseDestroyed) {
            return true;
        }

        return false;
    }

    #endregion
}
