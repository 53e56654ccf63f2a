/// <summary>
/// Sets a tower's action state on each tick through UnitBehaviourBase. It does nothing while the
/// tower is HeldByPlayer. At game over it turns off the Moving, WeaponView, Attacking and
/// SpawnUnits behaviours. A destroyed model goes to RecoveringAfterSwitch, and this check comes
/// before the enemy check. Otherwise the tower is Attacking while an enemy is in range, whether it
/// is animated or not, and Idle when no enemy is in range.
/// </summary>
public class TheDarkTowerBehaviourTree : UnitBehaviourBase, IBehaviourTree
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

		if (Entity.Model.IsDestroyed)
		{
			if (Entity.Model.CurrentActionState != EntityActionState.RecoveringAfterSwitch)
			{
				Entity.Model.CurrentActionState = EntityActionState.RecoveringAfterSwitch;
			}
		}
		else if (Entity.Model.EnemyIsInRange())
		{
			if (Entity.Model.IsAnimated)
			{
				if (Entity.Model.CurrentActionState != EntityActionState.Attacking)
				{
					Entity.Model.CurrentActionState = EntityActionState.Attacking;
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
		else
		{
			if (Entity.Model.CurrentActionState != EntityActionState.Idle)
			{
				Entity.Model.CurrentActionState = EntityActionState.Idle;
			}
		}
	}
}
