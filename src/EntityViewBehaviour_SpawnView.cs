/*
 * Fires an Animator trigger on the view each time the model's stat mod system ticks the
 * "SpawnUnit" stat while this behaviour is enabled.
 */
using UnityEngine;

public class EntityViewBehaviour_SpawnView : EntityBehaviourBase<EntityView>
{
	#region fields

	public Animator SpawnAnimator;
	public SpawnViewType SpawnViewType;

	readonly string ANIMATOR_SPAWN_TRIGGERNAME = "spawn";
	#endregion

	#region properties

	public override string BehaviourId { get { return "SpawnView"; } }
	#endregion

	#region methods

	protected override void Setup (EntityModel model, EntityView behaviourHandler) {
		base.Setup (model, behaviourHandler);

		Model.OnStatModSystemTick  += HandleStatModTicked;
	}
	protected virtual void HandleStatModTicked (string statName, float statValue) {
		if (!IsEnabled) {
			return;
		}

		// Ticks for any other stat name are ignored.
		if (statName == "SpawnUnit") {
			HandleSpawnUnitTriggered();
		}
	}

	void HandleSpawnUnitTriggered () {
		switch (SpawnViewType)
		{
		case SpawnViewType.Animation:
			PlaySpawnAnimation();
			break;
		// Animation is the only handled view type; any other type throws on the first spawn tick.
		default:
			throw new System.Exception("SpawnView: Unhandled SpawnViewType: " + SpawnViewType);
		}
	}
	void PlaySpawnAnimation () {
		SpawnAnimator.SetTrigger(ANIMATOR_SPAWN_TRIGGERNAME);
	}
	#endregion
}
