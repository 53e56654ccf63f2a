/// <summary>
/// Fulfilled when both players hold exactly the same battle point count, and reference values are
/// ignored.
/// </summary>
public class MatchCond_EqualBattlePoints : IMatchCondition {
    #region Public Methods

    public bool CheckIfFullfilled(Player player1, Player player2, int refValue1, int refValue2) {
        return player1.BattlePointsCount == player2.BattlePointsCount;
    }

    #endregion
}
