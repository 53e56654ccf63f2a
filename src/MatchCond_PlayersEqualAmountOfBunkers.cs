/// <summary>
/// Fulfilled when both players have lost the same number of base towers, including zero each.
/// </summary>
public class MatchCond_PlayersEqualAmountOfBunkers : IMatchCondition {
    #region Public Methods

    public bool CheckIfFullfilled(Player player1, Player player2, int refValue1, int refValue2) {
        return player1.DestroyedBaseTowersCnt == player2.DestroyedBaseTowersCnt;
    }

    #endregion
}
