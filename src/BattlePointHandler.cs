/// <summary>
/// Keeps both players' battle points up to date during a match: a player scores one point per
/// destroyed enemy base tower and per neutral building he owns, and three points once the enemy
/// main base is destroyed.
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
        SetPointsIfChanged(Player1, CalculatePoints(Player1, Player2));
        SetPointsIfChanged(Player2, CalculatePoints(Player2, Player1));
    }

    private static int CalculatePoints(Player player, Player enemy)
    {
        if (enemy.BaseDestroyed)
        {
            return PointsForMainBase;
        }
        return enemy.DestroyedBaseTowersCnt + player.OwnedNeutralBuildingsCnt;
    }

    private static void SetPointsIfChanged(Player player, int points)
    {
        if (player.BattlePointsCount != points)
        {
            player.SetBattlePoints(points);
        }
    }
}
