/// <summary>
/// Fulfilled only when each player owns fewer neutral buildings than refValue1, and refValue2 is
/// ignored; for example, counts 2 and 1 against 3 pass.
/// </summary>
public class MatchCond_BothPlayersLessThanAmountConqueredTowers : IMatchCondition {
    #region Public Methods

    public bool CheckIfFullfilled(Player player1, Player player2, int refValue1, int refValue2) {
        return player1.OwnedNeutralBuildingsCnt < refValue1 && player2.OwnedNeutralBuildingsCnt < refValue1;
    }

    #endregion
}
