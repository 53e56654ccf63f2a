/// <summary>
/// Fulfilled when both players own the same number of neutral buildings, including zero each.
/// </summary>
public class MatchCond_PlayersEqualAmountOfConqueredTowers : IMatchCondition {
    #region Public Methods

    public bool CheckIfFullfilled(Player player1, Player player2, int refValue1, int refValue2) {
        return player1.OwnedNeutralBuildingsCnt == player2.OwnedNeutralBuildingsCnt;
    }

    #endregion
}
