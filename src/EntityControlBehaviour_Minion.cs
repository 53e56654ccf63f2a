/*
 * Drives a minion that follows a master entity. While the master's primary weapon has a target,
 * the minion moves to its assigned swarm slot and copies that target into its own attack handlers.
 * With no target it heads for its return point. When it comes within 0.5 units of that point, or
 * when the master dies, the minion drops its own health to zero. Model events set the master, the
 * swarm slot and the go-home flag, and the master's attack and destroy events keep the target in
 * sync.
 */
using System;
using UnityEngine;

using Warzone.System;

[Serializable]
public class SwarmPosition {
	public Transform SwarmTargetPos;
	public Entity MinionAtPos;

	/// <summary>
	/// A slot counts as free when no minion is assigned to it.
	/// </summary>
	public bool PositionIsFree {
		get {
			return MinionAtPos == null;
		}
	}
}

public class EntityControlBehaviour_Minion : EntityBehaviourBase<EntityController> {

	public override string BehaviourId {
		get {
			return "Minion";
		}
	}

	public Entity MasterEntity;
	public SwarmPosition CurrentSwarmPosition;

	public Entity AttackTargetOfMaster {
		get {
			return MasterEntity.Model.CurrentAggroTarget;
		}
	}

	public bool ReturnHome {
		get {
			return AttackTargetOfMaster == null;
		}
	}

	protected override void Setup (EntityModel model, EntityController behaviourHandler) {
		base.Setup (model, behaviourHandler);
		Model.OnSwarmPositionChanged += HandleSwarmPositionChanged;
		Model.OnMasterEntityChanged += SetupForNewMaster;
		Model.OnMinionGoHomeChanged += HandleMinionGoHomeChanged;
		// Defaults the return point to the minion's own transform.
		Model.MinionReturnTrans = Model.OwnEntity.transform;
	}

	private void HandleSwarmPositionChanged (SwarmPosition newPos) {
		CurrentSwarmPosition = newPos;
		Model.CurrentMoveTarget = CurrentSwarmPosition.SwarmTargetPos.gameObject;
	}

	/// <summary>
	/// Unsubscribes from the previous master before subscribing to the new one, so the minion never
	/// reacts to two masters, and then syncs the current target at once.
	/// </summary>
	private void SetupForNewMaster (Entity newMasterEntity) {
		if (MasterEntity != null) {
			MasterEntity.Model.OnStartAttacking -= UpdateAttackTarget;
			MasterEntity.Model.OnStopAttacking -= UpdateAttackTarget;
			MasterEntity.Model.PrimaryWeaponAttackHandler.OnTargetChanged -= UpdateAttackTarget;
			MasterEntity.Model.OnDestroyed -= HandleMasterDied;
		}
		MasterEntity = newMasterEntity;
		MasterEntity.Model.OnStartAttacking += UpdateAttackTarget;
		MasterEntity.Model.PrimaryWeaponAttackHandler.OnTargetChanged += UpdateAttackTarget;
		MasterEntity.Model.OnStopAttacking += UpdateAttackTarget;
		MasterEntity.Model.OnDestroyed += HandleMasterDied;

		UpdateAttackTarget (MasterEntity.Model.PrimaryWeaponAttackHandler.CurrentAttackTarget);
	}

	private void HandleMasterDied (Entity masterEntity) {
		Model.ReduceHealthToZero();
	}

	/// <summary>
	/// The event argument is ignored; the target is always re-read from the master's primary
	/// weapon, and MinionGoHome is set true when there is none.
	/// </summary>
	private void UpdateAttackTarget (Entity masterEntity) {
		Model.AttackHandlers.ForEach (x => {
			x.MinionSetCurrentTarget (MasterEntity.Model.PrimaryWeaponAttackHandler.CurrentAttackTarget);
		});
		Model.MinionGoHome = MasterEntity.Model.PrimaryWeaponAttackHandler.CurrentAttackTarget == null;
	}

	/// <summary>
	/// Going home targets the return transform; otherwise the swarm slot stored on the model is
	/// used, if there is one.
	/// </summary>
	private void HandleMinionGoHomeChanged (bool goHome) {
		if (goHome){
			Model.CurrentMoveTarget = Model.MinionReturnTrans.gameObject;
		} else {
			if (Model.MinionSwarmPos != null) {
				Model.CurrentMoveTarget = Model.MinionSwarmPos.SwarmTargetPos.gameObject;
			}
		}
	}

	protected override void UpdateBehaviour () {
		if (Model.MinionGoHome) {
			// Example: 0.4 units from the return point ends the minion; 0.5 or more keeps it
			// alive.
			float distToSwarm = Vector3.Distance (Model.OwnEntity.transform.position, Model.MinionReturnTrans.position);
			if (distToSwarm < 0.5f) {
				Model.ReduceHealthToZero ();
			}
		}
	}

	protected override void HandleUnitDesroyed (Entity obj) {
		if (MasterEntity != null) {
			MasterEntity.Model.OnStartAttacking -= UpdateAttackTarget;
			MasterEntity.Model.OnStopAttacking -= UpdateAttackTarget;
			MasterEntity.Model.PrimaryWeaponAttackHandler.OnTargetChanged -= UpdateAttackTarget;
			MasterEntity.Model.OnDestroyed -= HandleMasterDied;
		}

		Model.OnSwarmPositionChanged -= HandleSwarmPositionChanged;
		Model.OnMasterEntityChanged -= SetupForNewMaster;
		Model.OnMinionGoHomeChanged -= HandleMinionGoHomeChanged;
	}

}
