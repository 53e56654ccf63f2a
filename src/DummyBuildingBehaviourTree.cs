/// <summary>
/// Switches a building between Attacking and Idle on each TickBehaviour call, using the entity that
/// Setup stored. The building attacks whenever an enemy is in range and is Idle otherwise. At game
/// over it first turns off any Attacking and SpawnUnits controller behaviours.
/// </summary>
public class DummyBuildingBehaviourTree : IBehaviourTree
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
				Entity.Model.CurrentActionState = EntityActionState.Attacking;
			}
		}
		else if (Entity.Model.CurrentActionState != EntityActionState.Idle)
		{
			Entity.Model.CurrentActionState = EntityActionState.Idle;
		}
	}
}
