/// <summary>
/// Moves a rocket tower through its action states, one step per TickBehaviour call, using the
/// entity that Setup stored. At game over it turns off the Attacking and SpawnUnits controller
/// behaviours and then continues. With an enemy in range, any state other than Attacking or Unhide
/// becomes Unhide, and Unhide becomes Attacking once the animator reports Idle. With no enemy in
/// range, Deploying and Hide go to Idle and Unhide goes to Hide. Other non-Idle states go to Hide
/// once the first attack handler is idle.
/// </summary>
public class RocketTowerBehaviourTree : IBehaviourTree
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
		if (Level.Instance != null && Level.Instance.CurrentGameState == GameState.Over)
		{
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
			if (Entity.Model.CurrentActionState != EntityActionState.Attacking)
			{
				if (Entity.Model.CurrentActionState != EntityActionState.Unhide)
				{
					Entity.Model.CurrentActionState = EntityActionState.Unhide;
				}
				else if (Entity.Model.AnimatorState == AnimatorState.Idle)
				{
					Entity.Model.CurrentActionState = EntityActionState.Attacking;
				}
			}
		}
		else if (Entity.Model.CurrentActionState != EntityActionState.Idle)
		{
			if (Entity.Model.CurrentActionState == EntityActionState.Deploying)
			{
				Entity.Model.CurrentActionState = EntityActionState.Idle;
			}
			else if (Entity.Model.CurrentActionState == EntityActionState.Unhide)
			{
				Entity.Model.CurrentActionState = EntityActionState.Hide;
			}
			else if (Entity.Model.CurrentActionState == EntityActionState.Hide)
			{
				Entity.Model.CurrentActionState = EntityActionState.Idle;
			}
			else if (Entity.Model.AttackHandlers[0].IsIdle)
			{
				Entity.Model.CurrentActionState = EntityActionState.Hide;
			}
		}
	}
}
