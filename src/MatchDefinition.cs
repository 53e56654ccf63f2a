/*
 * Holds three serialized condition selections for a match and turns each into an IMatchCondition
 * once Setup receives the two players. Setup must run before any of the fulfilled properties is
 * read, because the condition objects and player fields start null. After Setup, every base loss,
 * base tower loss or neutral building claim by either player re-tests the immediate and overtime
 * win conditions and raises the matching event. The go-to-overtime condition is never tested here
 * and is only exposed for polling.
 */
using System;

[Serializable]
public class MatchDefinition {
    private Player Player1 = null;
    private Player Player2 = null;

    /// <summary>
    /// Serialized choice of condition type and reference values; Setup reads ConditionType from all
    /// three, so none may be null by then.
    /// </summary>
    public MatchConditionDefinition ImmediateWinConditionSelection = null;
    public MatchConditionDefinition OvertimeWinConditionSelection = null;
    public MatchConditionDefinition GoToOvertimeConditionSelection = null;

    /// <summary>
    /// Built from the selections in Setup and null until then.
    /// </summary>
    private IMatchCondition ImmediateWinCondition = null;
    private IMatchCondition OvertimeWinCondition = null;
    private IMatchCondition GoToOvertimeCondition;

    /// <summary>
    /// Empty default handlers let the class raise these events without a null check.
    /// </summary>
    public event Action OnImmediateWinConditionFullfilled = () => {};
    public event Action OnOvertimeWinConditionFullfilled = () => {};

    /// <summary>
    /// Each read evaluates freshly against the players' current counters, passing that selection's
    /// own reference values through unchanged.
    /// </summary>
    public bool ImmediateWinConditionFullfilled 
        { get { return ImmediateWinCondition.CheckIfFullfilled(Player1, Player2, ImmediateWinConditionSelection.ReferenceValue1, ImmediateWinConditionSelection.ReferenceValue2); } }
    public bool OvertimeWinConditionFullfilled   
        { get { return OvertimeWinCondition.CheckIfFullfilled(Player1, Player2, OvertimeWinConditionSelection.ReferenceValue1, OvertimeWinConditionSelection.ReferenceValue2); } }
    public bool GoToOvertimeConditionFullfilled  
        { get { return GoToOvertimeCondition.CheckIfFullfilled(Player1, Player2, GoToOvertimeConditionSelection.ReferenceValue1, GoToOvertimeConditionSelection.ReferenceValue2); } }

    #region Public Methods

    public void Setup(Player player1, Player player2) {
        Player1 = player1;
        Player2 = player2;

        // Handlers are added here and never removed, so a second Setup call would run each test
        // twice per player event.
        Player1.OnBaseDestroyed += HandlePlayerBaseDestroyed;
        Player1.OnBaseTowerDestroyed += HandlePlayerBunkerDestroyed;
        Player1.OnNeutralBuildingClaimed += HandleNeutralBuildingClaimed;
        Player2.OnBaseDestroyed += HandlePlayerBaseDestroyed;
        Player2.OnBaseTowerDestroyed += HandlePlayerBunkerDestroyed;
        Player2.OnNeutralBuildingClaimed += HandleNeutralBuildingClaimed;

        // A ConditionType without a case throws at this point, after the player handlers have
        // already been attached.
        ImmediateWinCondition = GetImplementationForSelection(ImmediateWinConditionSelection.ConditionType);
        OvertimeWinCondition = GetImplementationForSelection(OvertimeWinConditionSelection.ConditionType);
        GoToOvertimeCondition = GetImplementationForSelection(GoToOvertimeConditionSelection.ConditionType);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// All three handlers ignore their arguments; only the fact that some player counter changed
    /// matters.
    /// </summary>
    private void HandleNeutralBuildingClaimed(PlayerSlot slot, Entity obj) {
        TestIfAnyConditionIsFullfilled();
    }

    private void HandlePlayerBunkerDestroyed(PlayerSlot ignoredSlot, float ignoredVal) {
        TestIfAnyConditionIsFullfilled();
    }

    private void HandlePlayerBaseDestroyed(PlayerSlot obj) {
        TestIfAnyConditionIsFullfilled();
    }

    /// <summary>
    /// Both conditions are checked independently, so one player event can raise both events. While
    /// a condition stays true, its event fires again on every later player event; for example,
    /// Always as the overtime condition fires on each one.
    /// </summary>
    private void TestIfAnyConditionIsFullfilled() {
        if (ImmediateWinConditionFullfilled) {
            OnImmediateWinConditionFullfilled();
        }
        if (OvertimeWinConditionFullfilled) {
            OnOvertimeWinConditionFullfilled();
        }
    }

    /// <summary>
    /// Creates a fresh condition object per call. PlayerOwnsAmountOfConqueredTowers maps to
    /// MatchCond_PlayerOwnsAmountOfTowers, and BothPlayersEqualBattlePoints maps to
    /// MatchCond_EqualBattlePoints.
    /// </summary>
    private IMatchCondition GetImplementationForSelection(MatchConditionType selection) {
        switch (selection) {
            case MatchConditionType.Never: return new MatchCond_Never();
            case MatchConditionType.Always: return new MatchCond_Always();
            case MatchConditionType.PlayerBaseDestroyed: return new MatchCond_PlayerBaseDestroyed();
            case MatchConditionType.PlayersEqualAmountOfBunkers: return new MatchCond_PlayersEqualAmountOfBunkers();
            case MatchConditionType.PlayersEqualAmountOfConqueredTowers: return new MatchCond_PlayersEqualAmountOfConqueredTowers();
            case MatchConditionType.PlayerHasMoreBunkers: return new MatchCond_PlayerHasMoreBunkers();
            case MatchConditionType.PlayerHasMoreConqueredTowers: return new MatchCond_PlayerHasMoreConqueredTowers();
            case MatchConditionType.PlayerOwnsAmountOfConqueredTowers: return new MatchCond_PlayerOwnsAmountOfTowers();
            case MatchConditionType.BothPlayersLessThanAmountConqueredTowers: return new MatchCond_BothPlayersLessThanAmountConqueredTowers();
            case MatchConditionType.BothPlayersEqualBattlePoints: return new MatchCond_EqualBattlePoints();
            default: throw new Exception("MathcDefinition: Unhandled Condition-Selection: " + selection);
        }
    }

    #endregion
}
