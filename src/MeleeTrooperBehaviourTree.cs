/// <summary>
/// Sets a melee trooper's action state on each TickBehaviour call, using the entity that Setup
/// stored. It does nothing while the trooper is HeldByPlayer. At game over it turns off the Moving,
/// WeaponView, Attacking and SpawnUnits behaviours and then continues. The order is: enemy in
/// range, aggro target, conquest target owned by another player slot, move target, then Idle. An
/// enemy in range first forces StopMoving. Attacking follows only when the animator is Idle and the
/// primary weapon handler reports AlignedToEnemy, so an unaligned trooper waits in StopMoving. A
/// move target re-enables FollowPath and GoToWaypoint, which aggro disables.
/// </summary>
public class MeleeTrooperBehaviourTree : IBehaviourTree
{
	private Entity Entity;

	public void Setup(Entity entity)
	{
		Entity = entity;
	}

	public void TickBehaviour()
	{
		EvaluateDummyBehaviourTree();
	}

	private void EvaluateDummyBehaviourTree()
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
			if (!EntityModelHasState(EntityActionState.Attacking))
			{
				if (!EntityModelHasState(EntityActionState.StopMoving))
				{
					SetEntityModelState(EntityActionState.StopMoving);
				}
				else if (EntityModelHasState(EntityActionState.StopMoving) && AnimatorHasState(AnimatorState.Idle) && Entity.Model.PrimaryWeaponAttackHandler.AlignedToEnemy)
				{
					SetEntityModelState(EntityActionState.Attacking);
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

			if (Entity.Model.IsAnimated)
			{
				if (Entity.Model.CurrentActionState != EntityActionState.StartMoving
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
			if (!EntityModelHasState(EntityActionState.Idle))
			{
				if (!EntityModelHasState(EntityActionState.StopMoving))
				{
					SetEntityModelState(EntityActionState.StopMoving);
				}
				else if (EntityModelHasState(EntityActionState.StopMoving) && AnimatorHasState(AnimatorState.Idle))
				{
					SetEntityModelState(EntityActionState.Idle);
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

			if (Entity.Model.IsAnimated)
			{
				if (Entity.Model.CurrentActionState != EntityActionState.StartMoving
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

	private bool AnimatorHasState(AnimatorState state)
	{
		return (Entity.Model.AnimatorState == state);
	}

	private void SetEntityModelState(EntityActionState newState)
	{
		Entity.Model.CurrentActionState = newState;
	}

	private bool EntityModelHasState(EntityActionState state)
	{
		return (Entity.Model.CurrentActionState == state);
	}
}
