/// <summary>
/// Fulfilled whenever the players own different numbers of neutral buildings, whichever is higher;
/// reference values are ignored.
/// </summary>
public class MatchCond_PlayerHasMoreConqueredTowers : IMatchCondition {
    #region Public Methods

    public bool CheckIfFullfilled(Player player1, Player player2, int refValue1, int refValue2) {
        return player1.OwnedNeutralBuildingsCnt != player2.OwnedNeutralBuildingsCnt;
    }

    #endregion
}
