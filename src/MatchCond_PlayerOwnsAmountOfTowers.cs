/// <summary>
/// Fulfilled when either player owns exactly refValue1 neutral buildings; for example, counts 3 and
/// 1 with refValue1 = 3 pass.
/// </summary>
public class MatchCond_PlayerOwnsAmountOfTowers : IMatchCondition {
    #region Public Methods

    public bool CheckIfFullfilled(Player player1, Player player2, int refValue1, int refValue2) {
        return player1.OwnedNeutralBuildingsCnt == refValue1 || player2.OwnedNeutralBuildingsCnt == refValue1;
    }

    #endregion
}
