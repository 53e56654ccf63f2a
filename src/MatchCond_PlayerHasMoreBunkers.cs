/// <summary>
/// Fulfilled whenever the two players' destroyed base tower counts differ, whichever one is higher;
/// reference values are ignored.
/// </summary>
public class MatchCond_PlayerHasMoreBunkers : IMatchCondition {
    #region Public Methods

    public bool CheckIfFullfilled(Player player1, Player player2, int refValue1, int refValue2) {
        return player1.DestroyedBaseTowersCnt != player2.DestroyedBaseTowersCnt;
    }

    #endregion
}
