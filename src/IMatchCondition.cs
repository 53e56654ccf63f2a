/// <summary>
/// Tests a match condition against both players and the two reference values given in data.
/// </summary>
public interface IMatchCondition
{
    bool CheckIfFullfilled(Player player1, Player player2, int refValue1, int refValue2);
}
