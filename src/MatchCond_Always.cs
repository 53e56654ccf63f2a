/// <summary>
/// Condition that reports fulfilled on every call, ignoring players and reference values.
/// </summary>
public class MatchCond_Always : IMatchCondition {
    #region Public Methods

    public bool CheckIfFullfilled(Player player1, Player player2, int refValue1, int refValue2) {
        return true;
    }

    #endregion
}
