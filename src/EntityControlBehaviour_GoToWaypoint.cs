/*
 * Moves an entity toward the waypoint nearest its model's MoveTarget and disables itself once its
 * body touches that waypoint. Dropping the entity picks the target and starts moving. Entering the
 * Moving state or re-enabling the behaviour also restarts movement toward TargetWaypoint. Movement
 * is expressed only by writing Model.CurrentMoveTarget, and subclasses override the virtual steps
 * to plan paths or pick other targets.
 */
using UnityEngine;
using Warzone.System;


public class EntityControlBehaviour_GoToWaypoint : EntityBehaviourBase<EntityController> {

	private const string LOG_TAG = "EntityControlBehaviour_GoToWaypoint";

	public Waypoint TargetWaypoint;

	public override string BehaviourId {
		get {
			return "GoToWaypoint";
		}
	}

	/// <summary>
	/// Looked up fresh on each access; a missing relay is logged as an error and null is returned.
	/// </summary>
	protected Triggerable2DColliderRelay BodyColliderRelay {
		get {
			Triggerable2DColliderRelay relay = Model.OwnEntity.GetComponent<Triggerable2DColliderRelay>();
			if (relay == null) {
				UnityEngine.Debug.LogError ("No triggerable collider relay present on entity body!");
			}
			return relay;
		}
	}

	protected override void Setup (EntityModel model, EntityController behaviourHandler) {
		base.Setup (model, behaviourHandler);
		Model.OnCurrentActionStateChanged += HandleCurrentActionStateChanged;
		if (BodyColliderRelay != null) {
			BodyColliderRelay.OnTrigger2DColliderEnter += HandleTriggerableColliderHitBody;
		}
	}

	protected override void HandleEntityDropped () {
		FindTargetAndTraversal ();
		StartMoving ();
	}

	/// <summary>
	/// Leaves TargetWaypoint unchanged when no MoveTarget is set.
	/// </summary>
	protected virtual void FindTargetAndTraversal () {
		if (Model.MoveTarget == null){
			Debug.LogError ("EntityControlBehaviour_GoToWaypoint: No move-target specified in model! Can't find path without goal.");
			return;
		}

		Waypoint targetWaypoint = WaypointHandler.Instance.FindClosestWaypoint (Model.MoveTarget.transform.position);
		TargetWaypoint = targetWaypoint;
	}

	private void HandleCurrentActionStateChanged (EntityActionState newState) {
		if (!IsEnabled) {
			return;
		}
		switch (newState) {
			case EntityActionState.Moving:
				StartMoving ();
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// With no TargetWaypoint, the current move target is left as it is.
	/// </summary>
	protected virtual void StartMoving () {
		if (TargetWaypoint != null){
			Model.CurrentMoveTarget = TargetWaypoint.gameObject;
		}
	}

	protected virtual void StopMoving () {
		Model.CurrentMoveTarget = null;
	}

	protected override void BehaviourEnabled () {
		StartMoving ();
	}

	/// <summary>
	/// Touches while held by a player are ignored, so carrying a unit over a waypoint does not
	/// count as reaching it.
	/// </summary>
	private void HandleTriggerableColliderHitBody (Collider2D collider) {
		if (Model.CurrentActionState == EntityActionState.HeldByPlayer) {
			return;
		}
		Waypoint waypoint = collider.GetComponent<Waypoint>();
		if (waypoint != null){
			HandleWaypointTouched (waypoint);
		}
	}

	protected virtual void HandleWaypointTouched (Waypoint waypoint) {
		if (TargetWaypoint == waypoint){
			HandleReachedTarget();
		}
	}

	/// <summary>
	/// Clears both the immediate and the overall move target and disables the behaviour, so later
	/// Moving-state changes no longer restart movement.
	/// </summary>
	protected virtual void HandleReachedTarget () {
		Model.CurrentMoveTarget = null;
		Model.MoveTarget = null;

		SetEnabled (false);
	}

	protected override void OnDestroyBehaviour () {
		Model.OnCurrentActionStateChanged -= HandleCurrentActionStateChanged;
	}

	protected override void HandleUnitDesroyed (Entity obj) {
		Model.OnCurrentActionStateChanged -= HandleCurrentActionStateChanged;
	}

}
