/// <summary>
/// Holds a match outcome, which defaults to Draw, along with both sides' battle points and adjusted
/// trophies.
/// </summary>
public class MatchResult
{
	public MatchResultType Result = MatchResultType.Draw;
	public bool PlayerWon;
	
	public int LocalPlayerBattlePoints;
	public int OtherPlayerBattlePoints;
	
	public int AdjustedPlayerTrophies;
	
	public bool CalculatedPlayerTrophyChange;
	
	public MatchResult()
	{

	}
}
