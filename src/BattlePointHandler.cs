/// <summary>
/// Keeps both players' battle points up to date during a match: a player scores one point per
/// destroyed enemy base tower and per neutral building he owns, and three points once the enemy
/// main base is destroyed; its own side then has none.
/// </summary>
public class BattlePointHandler
{
    public const int PointsForMainBase = 3;

    private BattlePointCalculatorType CalculatorType;
    private Player Player1;
    private Player Player2;

    public void Setup(BattlePointCalculatorType calculatorType)
    {
        CalculatorType = calculatorType;
        Player1 = Level.Instance.Player1;
        Player2 = Level.Instance.Player2;

        Player1.OnBaseTowerDestroyed += HandleBaseTowerDestroyed;
        Player2.OnBaseTowerDestroyed += HandleBaseTowerDestroyed;
        Player1.OnBaseDestroyed += HandleBaseDestroyed;
        Player2.OnBaseDestroyed += HandleBaseDestroyed;
        Player1.OnNeutralBuildingClaimed += HandleNeutralBuildingClaimed;
        Player2.OnNeutralBuildingClaimed += HandleNeutralBuildingClaimed;
        Player1.OnNeutralBuildingLost += building => HandleNeutralBuildingLost(Player1, Player2);
        Player2.OnNeutralBuildingLost += building => HandleNeutralBuildingLost(Player2, Player1);
    }

    private void HandleNeutralBuildingClaimed(PlayerSlot slot, Entity building)
    {
        UpdatePlayerBattlePoints();
    }

    /// <summary>Player raises the loss before it lowers its count, so the loser's count is taken one lower here.</summary>
    private void HandleNeutralBuildingLost(Player loser, Player enemy)
    {
        SetPointsIfChanged(loser, CalculatePoints(loser, enemy, loser.OwnedNeutralBuildingsCnt - 1));
    }

    private void HandleBaseTowerDestroyed(PlayerSlot slot, float destroyedCount)
    {
        UpdatePlayerBattlePoints();
    }

    private void HandleBaseDestroyed(PlayerSlot slot)
    {
        UpdatePlayerBattlePoints();
    }

    public void UpdatePlayerBattlePoints()
    {
        SetPointsIfChanged(Player1, CalculatePoints(Player1, Player2, Player1.OwnedNeutralBuildingsCnt));
        SetPointsIfChanged(Player2, CalculatePoints(Player2, Player1, Player2.OwnedNeutralBuildingsCnt));
    }

    /// <summary>A fallen headquarters decides the match: none for its side, three for the other.</summary>
    private static int CalculatePoints(Player player, Player enemy, int neutralBuildingsOwned)
    {
        if (player.BaseDestroyed)
        {
            return 0;
        }
        if (enemy.BaseDestroyed)
        {
            return PointsForMainBase;
        }
        return enemy.DestroyedBaseTowersCnt + neutralBuildingsOwned;
    }

    private static void SetPointsIfChanged(Player player, int points)
    {
        if (player.BattlePointsCount != points)
        {
            player.SetBattlePoints(points);
        }
    }
}
