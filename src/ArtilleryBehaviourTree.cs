/// <summary>
/// Artillery moves along its path towards its target and only fires while standing: with an enemy
/// in range it stops first and attacks once the animator is idle; without one it moves on (to its
/// aggro target, else its move target) or idles. At game over it stops moving and firing.
/// </summary>
public class ArtilleryBehaviourTree : UnitBehaviourBase, IBehaviourTree
{
	protected override void EvaluateDummyBehaviourTree()
	{
		if (EntityModelHasState(EntityActionState.HeldByPlayer))
		{
			return;
		}

		if (Level.Instance != null && Level.Instance.CurrentGameState == GameState.Over)
		{
			SetViewBehaviour("Moving", false);
			SetControllerBehaviour("Attacking", false);
			SetControllerBehaviour("SpawnUnits", false);
		}

		if (Entity.Model.EnemyIsInRange())
		{
			if (!EntityModelHasState(EntityActionState.Attacking))
			{
				if (!EntityModelHasState(EntityActionState.StopMoving))
				{
					SetEntityModelState(EntityActionState.StopMoving);
				}
				else if (AnimatorHasState(AnimatorState.Idle))
				{
					SetEntityModelState(EntityActionState.Attacking);
				}
			}
		}
		else if (Entity.Model.CurrentAggroTarget != null)
		{
			SetControllerBehaviour("Aggroable", true);
			SetControllerBehaviour("FollowPath", false);
			SetControllerBehaviour("GoToWaypoint", false);
			MoveOn();
		}
		else if (Entity.Model.MoveTarget != null)
		{
			SetControllerBehaviour("FollowPath", true);
			SetControllerBehaviour("GoToWaypoint", true);
			MoveOn();
		}
		else if (!EntityModelHasState(EntityActionState.Idle))
		{
			SetEntityModelState(EntityActionState.Idle);
		}
	}

	private void MoveOn()
	{
		if (!Entity.Model.IsAnimated)
		{
			if (!EntityModelHasState(EntityActionState.Moving))
			{
				SetEntityModelState(EntityActionState.Moving);
			}
			return;
		}

		if (!EntityModelHasState(EntityActionState.StartMoving) && !EntityModelHasState(EntityActionState.Moving))
		{
			SetEntityModelState(EntityActionState.StartMoving);
		}
		if (EntityModelHasState(EntityActionState.StartMoving) && AnimatorHasState(AnimatorState.Moving))
		{
			SetEntityModelState(EntityActionState.Moving);
		}
	}

	private void SetControllerBehaviour(string behaviourId, bool active)
	{
		if (Entity.Controller.HasBehaviour(behaviourId))
		{
			Entity.Controller.SetBehaviourActivation(behaviourId, active);
		}
	}

	private void SetViewBehaviour(string behaviourId, bool active)
	{
		if (Entity.View.HasBehaviour(behaviourId))
		{
			Entity.View.SetBehaviourActivation(behaviourId, active);
		}
	}
}
