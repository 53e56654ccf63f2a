/*
 * Freezes the entity's Rigidbody2D and marks the model steadfast when it enters one configured
 * action state, and unfreezes it and clears steadfast when it enters another. Setup caches the
 * body and subscribes to state changes; unit destruction unsubscribes.
 */
using UnityEngine;

public class EntityControlBehaviour_GainWeightInState : EntityBehaviourBase<EntityController> {
	public override string BehaviourId {
		get {
			return "GainWeight";
		}
	}

	public EntityActionState StateToGainWeight;
	public EntityActionState StateToLooseWeight;
	public int WeightToGain;

	Rigidbody2D EntityRigidbody;
	float StartingWeight;

	protected override void Setup (EntityModel model, EntityController behaviourHandler){
		base.Setup (model, behaviourHandler);
		EntityRigidbody = Model.OwnEntity.GetComponent<Rigidbody2D> ();
		StartingWeight = EntityRigidbody.mass;
		Model.OnCurrentActionStateChanged += HandleStateChange;
	}

	void HandleStateChange(EntityActionState newState){
		if(newState == StateToGainWeight){
			GainWeight ();
			Model.steadfast = true;
		} else if (newState == StateToLooseWeight){
			LooseWeight ();
			Model.steadfast = false;
		}
	}

	/// <summary>
	/// Mass is not changed here; freezing all constraints stops the body from moving and rotating.
	/// </summary>
	void GainWeight(){
		EntityRigidbody.constraints = RigidbodyConstraints2D.FreezeAll;
	}

	void LooseWeight(){
		EntityRigidbody.constraints = RigidbodyConstraints2D.None;
	}

	protected override void HandleUnitDesroyed (Entity obj) {
		Model.OnCurrentActionStateChanged -= HandleStateChange;
	}
}
