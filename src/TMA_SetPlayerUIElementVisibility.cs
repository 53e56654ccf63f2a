/*
 * Shows or hides each in-match UI element from eight bools in the step data, then finishes at
 * once.
 */
using UnityEngine;

public class TMA_SetPlayerUIElementVisibility : TutorialMatchActionBase
{
	public bool CommanderVisible_b { get; set; }
	public bool CardsVisible_b { get; set; }
	public bool EnemyUIVisible_b { get; set; }
	public bool TimeVisibile_b { get; set; }
	public bool EnergyVisible_b { get; set; }
	public bool IntroVisible_b { get; set; }
	public bool BattlePointsVisible_b { get; set; }
	public bool GameOverScreenVisibile_b { get; set; }

	public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
	{
		base.Initialize(controller, mapping);

		// The element order is commander, cards, enemy UI, timer, energy, intro, battle points and
		// game over screen.
		CommanderVisible_b = mapping.GetBoolAt(0);
		CardsVisible_b = mapping.GetBoolAt(1);
		EnemyUIVisible_b = mapping.GetBoolAt(2);
		TimeVisibile_b = mapping.GetBoolAt(3);
		EnergyVisible_b = mapping.GetBoolAt(4);
		IntroVisible_b = mapping.GetBoolAt(5);
		BattlePointsVisible_b = mapping.GetBoolAt(6);
		GameOverScreenVisibile_b = mapping.GetBoolAt(7);
	}

	public override void Activate()
	{
		// SetPlayerUIVisibility takes cards before commander, the reverse of the element order
		// above.
		IngameUI.Instance.SetPlayerUIVisibility(CardsVisible_b, CommanderVisible_b);
		IngameUI.Instance.SetEnemyCommanderVisState(EnemyUIVisible_b);
		IngameUI.Instance.SetTimerVisibility(TimeVisibile_b);
		IngameUI.Instance.SetEnergyBarVisibility(EnergyVisible_b);
		IngameUI.Instance.SetIntroVisibility(IntroVisible_b);
		IngameUI.Instance.SetBattlePointerVisibility(BattlePointsVisible_b);
		IngameUI.Instance.SetGameOverScreenVisibility(GameOverScreenVisibile_b);
		MarkActionAsFinished();
	}
}
