/*
 * Drains health each frame at a constant rate, so full health empties over the configured
 * LifeTime. The drain pauses while the unit is held by a player or is a ghost.
 */
using UnityEngine;
using Warzone.System;
using TrueSync;

public class EntityControlBehaviour_LooseHealth : EntityBehaviourBase<EntityController> {

	public override string BehaviourId {
		get {
			return "LooseHealth";
		}
	}

	private FP DeltaTime {
		get {
			return (FP)Time.deltaTime;
		}
	}

	/// <summary>
	/// Example: MaxHealth 100 and LifeTime 20 give 5 per second; a LifeTime of 0 or a missing model
	/// gives no drain.
	/// </summary>
	private FP DamagePerSecond {
		get {
			if (Model == null || Model.EntityConfig.LifeTime == 0) {
				return 0;
			}
			return (FP)Model.MaxHealth / Model.EntityConfig.LifeTime;
		}
	}

	protected override void Setup (EntityModel model, EntityController controller){
		base.Setup (model, controller);
	}

	protected override void UpdateBehaviour () {
		LooseHealth();
	}

	void LooseHealth () {
		// Damage is computed in TrueSync fixed point and converted to float for AdjustHealth.
		FP damage = DamagePerSecond * DeltaTime;
		if (Model.CurrentActionState != EntityActionState.HeldByPlayer && !Model.IsGhost) {
			Model.AdjustHealth (-damage.AsFloat(), true);
		}
	}

	protected override void OnDestroyBehaviour () {
	}

}
