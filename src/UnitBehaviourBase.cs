/// <summary>
/// Shared base for unit behaviour trees. Setup stores the entity, and TickBehaviour runs the
/// subclass's EvaluateDummyBehaviourTree. The protected helpers read or set the model's action and
/// animator state. Setup must be called before ticking.
/// </summary>
public abstract class UnitBehaviourBase
{
	protected Entity Entity; 

	public void Setup(Entity entity)
	{
		Entity = entity;
	}

	public void TickBehaviour()
	{
		EvaluateDummyBehaviourTree();
	}

	protected abstract void EvaluateDummyBehaviourTree();

	#region utility functions

	protected bool AnimatorHasState(AnimatorState state)
	{
		return (Entity.Model.AnimatorState == state);
	}

	protected void SetEntityModelState(EntityActionState newState)
	{
		Entity.Model.CurrentActionState = newState;
	}

	protected bool EntityModelHasState(EntityActionState state)
	{
		return (Entity.Model.CurrentActionState == state);
	}
	#endregion
}
