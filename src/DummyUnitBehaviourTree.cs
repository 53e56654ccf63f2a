/// <summary>
/// Sets a unit's action state on each tick through UnitBehaviourBase. It does nothing while the
/// unit is HeldByPlayer. At game over it turns off the Moving, WeaponView, Attacking and SpawnUnits
/// behaviours. The first matching case wins: enemy in range, aggro target, conquest target owned by
/// another player slot, move target, then Idle. An aggro target enables Aggroable and disables
/// FollowPath, GoToWaypoint and GotoClosestBaseBuilding, and a move target re-enables all three.
/// Animated units go to StopMoving, then to Attacking or Idle once the animator is Idle. From an
/// Idle animator they go to StartMoving, then to Moving once the animator reports Moving.
/// Non-animated units switch states directly.
/// </summary>
public class DummyUnitBehaviourTree : UnitBehaviourBase, IBehaviourTree
{
	protected override void EvaluateDummyBehaviourTree()
	{
		if (Entity.Model.CurrentActionState == EntityActionState.HeldByPlayer)
		{
            return;
		}

		if (Level.Instance != null && Level.Instance.CurrentGameState == GameState.Over)
		{
			if (Entity.View.HasBehaviour("Moving"))
			{
				Entity.View.SetBehaviourActivation("Moving", false);
			}

			if (Entity.View.HasBehaviour("WeaponView"))
			{
				Entity.View.SetBehaviourActivation("WeaponView", false);
			}

			if (Entity.Controller.HasBehaviour("Attacking"))
			{
				Entity.Controller.SetBehaviourActivation("Attacking", false);
			}

			if (Entity.Controller.HasBehaviour("SpawnUnits"))
			{
				Entity.Controller.SetBehaviourActivation("SpawnUnits", false);
			}
		}

		if (Entity.Model.EnemyIsInRange())
		{
			if (Entity.Model.IsAnimated)
			{
				if (!EntityModelHasState(EntityActionState.Attacking))
				{
					if (!EntityModelHasState(EntityActionState.StopMoving))
					{
						SetEntityModelState(EntityActionState.StopMoving);
					}
					else if (EntityModelHasState(EntityActionState.StopMoving) && AnimatorHasState(AnimatorState.Idle))
					{
						SetEntityModelState(EntityActionState.Attacking);
					}
				}
			}
			else
			{
				if (Entity.Model.CurrentActionState != EntityActionState.Attacking)
				{
					Entity.Model.CurrentActionState = EntityActionState.Attacking;
				}
			}
		}
		else if (Entity.Model.CurrentAggroTarget != null)
		{
			if (Entity.Controller.HasBehaviour("Aggroable"))
			{
				Entity.Controller.SetBehaviourActivation("Aggroable", true);
			}

			if (Entity.Controller.HasBehaviour("FollowPath"))
			{
				Entity.Controller.SetBehaviourActivation("FollowPath", false);
			}

			if (Entity.Controller.HasBehaviour("GoToWaypoint"))
			{
				Entity.Controller.SetBehaviourActivation("GoToWaypoint", false);
			}

			if (Entity.Controller.HasBehaviour("GotoClosestBaseBuilding"))
			{
				Entity.Controller.SetBehaviourActivation("GotoClosestBaseBuilding", false);
			}

			if (Entity.Model.IsAnimated)
			{
				if (Entity.Model.CurrentActionState != EntityActionState.StartMoving
					&& Entity.Model.AnimatorState == AnimatorState.Idle
					&& Entity.Model.CurrentActionState != EntityActionState.Moving)
				{
					Entity.Model.CurrentActionState = EntityActionState.StartMoving;
				}

				if (Entity.Model.CurrentActionState == EntityActionState.StartMoving
					&& Entity.Model.AnimatorState == AnimatorState.Moving)
				{
					Entity.Model.CurrentActionState = EntityActionState.Moving;
				}
			}
			else
			{
				if (Entity.Model.CurrentActionState != EntityActionState.Moving)
				{
					Entity.Model.CurrentActionState = EntityActionState.Moving;
				}
			}
		}
		else if (Entity.Model.EntityToConquer != null && Entity.Model.EntityToConquer.Model.PlayerSlotBelongingTo != Entity.Model.PlayerSlotBelongingTo)
		{
			if (Entity.Model.IsAnimated)
			{
				if (!EntityModelHasState(EntityActionState.StopMoving) && !EntityModelHasState(EntityActionState.Idle))
				{
					SetEntityModelState(EntityActionState.StopMoving);
				}
				else if (EntityModelHasState(EntityActionState.StopMoving) && AnimatorHasState(AnimatorState.Idle))
				{
					SetEntityModelState(EntityActionState.Idle);
				}
			}
			else
			{
				if (Entity.Model.CurrentActionState != EntityActionState.Idle)
				{
					Entity.Model.CurrentActionState = EntityActionState.Idle;
				}
			}
		}
		else if (Entity.Model.MoveTarget != null)
		{
			if (Entity.Controller.HasBehaviour("FollowPath"))
			{
				Entity.Controller.SetBehaviourActivation("FollowPath", true);
			}

			if (Entity.Controller.HasBehaviour("GoToWaypoint"))
			{
				Entity.Controller.SetBehaviourActivation("GoToWaypoint", true);
			}

			if (Entity.Controller.HasBehaviour("GotoClosestBaseBuilding"))
			{
				Entity.Controller.SetBehaviourActivation("GotoClosestBaseBuilding", true);
			}

			if (Entity.Model.IsAnimated)
			{
				if (Entity.Model.CurrentActionState != EntityActionState.StartMoving
					&& Entity.Model.AnimatorState == AnimatorState.Idle
					&& Entity.Model.CurrentActionState != EntityActionState.Moving)
				{
					Entity.Model.CurrentActionState = EntityActionState.StartMoving;
				}

				if (Entity.Model.CurrentActionState == EntityActionState.StartMoving
					&& Entity.Model.AnimatorState == AnimatorState.Moving)
				{
					Entity.Model.CurrentActionState = EntityActionState.Moving;
				}
			}
			else
			{
				if (Entity.Model.CurrentActionState != EntityActionState.Moving)
				{
					Entity.Model.CurrentActionState = EntityActionState.Moving;
				}
			}
		}
		else
		{
			if (Entity.Model.CurrentActionState != EntityActionState.Idle)
			{
				Entity.Model.CurrentActionState = EntityActionState.Idle;
			}
		}
	}
}
