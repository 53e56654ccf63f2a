/*
 * Steers a unit along an ordered list of waypoints toward the goal waypoint picked by the base
 * class, and steers around steadfast entities it collides with. FindTargetAndTraversal first lets
 * the base set TargetWaypoint. It then builds PathToTarget from the initial waypoint nearest the
 * unit to that goal. The initial waypoints come from the unit's drop zone, filtered by player
 * slot, or from the handler's global list when no Level exists. The head of PathToTarget is what
 * gets written to Model.CurrentMoveTarget; touching it pops it, and an empty path hands over to
 * the base's reached-target handling.
 */
using UnityEngine;
using System.Collections.Generic;
using TrueSync;
using Warzone.System;



public class EntityControlBehaviour_FollowPath : EntityControlBehaviour_GoToWaypoint {

	private const string LOG_TAG = "EntityControlBehaviour_FollowPath";

	public GameObject waypointPrefab;
	public Collider2D unitCollider;

	/// <summary>
	/// Relay on unitCollider whose collision event drives the detour logic; it stays null when
	/// unitCollider is unset or has no relay, and then no detours are built.
	/// </summary>
	private Triggerable2DColliderRelay relay;
	/// <summary>
	/// Last steadfast entity a detour was built for, so repeated collision events from the same
	/// blocker do not stack more waypoints.
	/// </summary>
	private Entity lastCollidedEntity;

	public override string BehaviourId {
		get {
			return "FollowPath";
		}
	}

	public List<Waypoint> PathToTarget {
		get;
		set;
	}

	/// <summary>
	/// Head of PathToTarget, or null when the path is null or empty, for example after its last
	/// waypoint has been popped.
	/// </summary>
	public Waypoint CurrentWPTarget {
		get {
			if (PathToTarget != null && PathToTarget.Count > 0){
				return PathToTarget[0];
			}
			return null;
		}
	}

	/// <summary>
	/// Runs the base setup, which subscribes to state changes and body triggers, and then also
	/// hooks collision events from unitCollider's relay.
	/// </summary>
	protected override void Setup (EntityModel model, EntityController controller) {
		base.Setup (model, controller);

		if (unitCollider == null){
			return;
		}
		relay = unitCollider.GetComponent<Triggerable2DColliderRelay>();
		if (relay != null){
			relay.OnCollided2D += HandleColliderEntered;
		}
	}

	Entity GetEntityFromCollider(Collider2D collider) {
		return collider.gameObject.GetComponent<Entity>();
	}

	/// <summary>
	/// Replans whenever the move target is unset or differs from the path head, for example after
	/// other code overwrote Model.CurrentMoveTarget; the replan rebuilds the whole path from the
	/// nearest initial waypoint.
	/// </summary>
	protected override void UpdateBehaviour () {
		if (!IsEnabled) {
			return;
		}
		if (Model.CurrentMoveTarget == null || Model.CurrentMoveTarget != CurrentWPTarget.gameObject){
			FindTargetAndTraversal();

			if (CurrentWPTarget != null){
				Model.CurrentMoveTarget = CurrentWPTarget.gameObject;

			}
		}
	}

	/// <summary>
	/// The base only heads straight for TargetWaypoint; this replans a full path and moves toward
	/// its first node.
	/// </summary>
	protected override void StartMoving () {
		FindTargetAndTraversal();

		if (CurrentWPTarget != null){
			Model.CurrentMoveTarget = CurrentWPTarget.gameObject;

		}
	}

	/// <summary>
	/// Order matters: the base call sets TargetWaypoint, which the path search below reads as its
	/// goal.
	/// </summary>
	protected override void FindTargetAndTraversal () {
		base.FindTargetAndTraversal ();
		List<Waypoint> pathToTargetWP = FindPathToTargetWaypoint (TargetWaypoint);
		PathToTarget = pathToTargetWP;
	}

	/// <summary>
	/// Inside a level the start candidates come from the zone the unit was dropped into, picked by
	/// its player slot; an exception is raised if no zone can be found at all.
	/// </summary>
	private List<Waypoint> FindPathToTargetWaypoint (Waypoint targetWaypoint) {
		List<Waypoint> pathToTarget = null;

		if (Level.Instance != null){
			DropZone zoneDroppedIn = GetZoneDroppedIn();
			if (zoneDroppedIn == null){
				throw new System.Exception("EntityControlBehaviour_FollowPath: Couldn't find zone entity dropped in!");
			}
			pathToTarget = zoneDroppedIn.InitialWaypointsPerPlayer.Find(x => x.PlayerSlot == Model.PlayerSlotBelongingTo).InitialPathWaypoints;
		} else {
			pathToTarget = WaypointHandler.Instance.InitialWaypoints;
		}


		// The path starts at the candidate nearest the unit's current position, not at the unit
		// itself.
		Waypoint closestInitialWp = WaypointHandler.Instance.FindClosestInitialWaypoint(transform.position, pathToTarget);
		List<Waypoint> pathFromInitialWpToTarget = WaypointHandler.Instance.FindShortesPathBetweenWaypoints(closestInitialWp, targetWaypoint);
		return pathFromInitialWpToTarget;
	}

	/// <summary>
	/// Prefers a zone whose collider bounds contain the unit's position. Otherwise it falls back to
	/// the zone whose bounds lie nearest, skipping zones without a collider, and returns null only
	/// when none has one.
	/// </summary>
	private DropZone GetZoneDroppedIn () {
		foreach (DropZone zone in Level.Instance.DropZones){
			if (zone.Collider == null){
				continue;
			}
			if (zone.Collider.bounds.Contains(Model.OwnEntity.transform.position.ToVector2())){
				return zone;
			}
		}
		// If we didnt drop in any zones, find the closest
		DropZone closestDropzone = null;
		// Example: a unit at (0,5,0) and a zone whose bounds top out at y=3 give closest point
		// (0,3,0) and distance 2, which beats any zone farther away.
		float shortestDistance = Mathf.Infinity;
		foreach (DropZone zone in Level.Instance.DropZones){
			if (zone.Collider == null){
				continue;
			}
			Vector3 closestPointOnZone = zone.Collider.bounds.ClosestPoint(Model.OwnEntity.transform.position);
			Vector3 closestPointDistVec = closestPointOnZone - Model.OwnEntity.transform.position;
			float closestPointDist = closestPointDistVec.magnitude;
			if(closestPointDist < shortestDistance){
				shortestDistance = closestPointDist;
				closestDropzone = zone;
			}
		}
		return closestDropzone;

	}

	/// <summary>
	/// Only the current path head counts; touching any other waypoint, including the final goal
	/// reached out of order, is ignored here.
	/// </summary>
	protected override void HandleWaypointTouched (Waypoint waypoint) {
		if (waypoint == CurrentWPTarget){
			HandleCurrentWPTargetReached();

			// Waypoints tagged Temporary are destroyed once reached, after they have already been
			// popped from the path.
			if(waypoint.tag == "Temporary")
			{
				Destroy(waypoint.gameObject);
			}
		}
	}

	/// <summary>
	/// Pops the reached head; an empty path means the goal was reached, so the base clears the move
	/// targets and disables the behaviour.
	/// </summary>
	private void HandleCurrentWPTargetReached () {
		PathToTarget.RemoveAt(0);

		if (CurrentWPTarget == null){
			HandleReachedTarget();
		} else {
			HandleReachedInBetweenWaypoint();
		}
	}

	private void HandleReachedInBetweenWaypoint () {
		Model.CurrentMoveTarget = CurrentWPTarget.gameObject;
	}

	/// <summary>
	/// A detour is built only for a box-collider entity that is steadfast and differs from
	/// lastCollidedEntity, and only while the unit is not held by a player.
	/// </summary>
	private void HandleColliderEntered (Collider2D other) {
		Entity otherEntity = GetEntityFromCollider(other);
		if (otherEntity == null) {
			return;
		}
		if (!(other is BoxCollider2D)) {
			return;
		}
		if (Model.CurrentActionState == EntityActionState.HeldByPlayer) {
			return;
		}

		if (otherEntity.Model.steadfast == true && otherEntity != lastCollidedEntity) {
			
			// Returns without a detour when the unit is above the blocker and belongs to slot 0,
			// or is below it and belongs to Player2.
			if (((this.transform.position.y > other.transform.position.y) && Model.PlayerSlotBelongingTo == 0 )
				|| ((this.transform.position.y < other.transform.position.y) && Model.PlayerSlotBelongingTo == PlayerSlot.Player2)){
				return;
			}
			lastCollidedEntity = otherEntity;
			

				// The detour passes on the side of the blocker the unit is already on
				// horizontally. Each waypoint is inserted at the head, so the second call ends up
				// first: slot 0 on the right gets LowerRight then UpperRight, and other slots get
				// UpperRight then LowerRight.
				if (this.transform.position.x > other.transform.position.x) {
					if (Model.PlayerSlotBelongingTo == 0) {
						makeWaypoint (findWaypoint (other, "UpperRight"));
						makeWaypoint (findWaypoint (other, "LowerRight"));
					} else {
						makeWaypoint (findWaypoint (other, "LowerRight"));
						makeWaypoint (findWaypoint (other, "UpperRight"));
					}
				} else {
					if (Model.PlayerSlotBelongingTo == 0) {
						makeWaypoint (findWaypoint (other, "UpperLeft"));
						makeWaypoint (findWaypoint (other, "LowerLeft"));

					} else {
						makeWaypoint (findWaypoint (other, "LowerLeft"));
						makeWaypoint (findWaypoint (other, "UpperLeft"));
					}
				}
			// Redirects at once to the newly inserted head instead of waiting for the next update.
			Model.CurrentMoveTarget = PathToTarget [0].gameObject;
		}


		}

	/// <summary>
	/// Offsets the blocker's centre by its box size plus the unit's box size. Example: with blocker
	/// size (2,2) and unit size (1,1), UpperRight moves x by 2/1.4 + 1/1.4 ≈ 2.14 and y by 2/1.5 +
	/// 1/1.5 = 2.
	/// </summary>
	Vector3 findWaypoint(Collider2D other,string pos)
	{
		
		Vector3 overlapPos = other.transform.position;

		switch (pos) {
		case "UpperRight":
			overlapPos.x += (other as BoxCollider2D).size.x / 1.4f + (unitCollider as BoxCollider2D).size.x /1.4f;      
			overlapPos.y += (other as BoxCollider2D).size.y/1.5f + (unitCollider as BoxCollider2D).size.x /1.5f;
			break;
		case "LowerRight":
			overlapPos.x += (other as BoxCollider2D).size.x / 1.4f + (unitCollider as BoxCollider2D).size.x / 1.4f;
			overlapPos.y -= (other as BoxCollider2D).size.y/1.5f + (unitCollider as BoxCollider2D).size.x / 1.5f;
			break;
		case "UpperLeft":
			overlapPos.x -= (other as BoxCollider2D).size.x / 1.4f + (unitCollider as BoxCollider2D).size.x / 1.4f;
			overlapPos.y += (other as BoxCollider2D).size.y/1.5f + (unitCollider as BoxCollider2D).size.x /1.5f;
			break;
		case "LowerLeft":
			overlapPos.x -= (other as BoxCollider2D).size.x / 1.4f + (unitCollider as BoxCollider2D).size.x / 1.4f;
			overlapPos.y -= (other as BoxCollider2D).size.y/1.5f + (unitCollider as BoxCollider2D).size.x / 1.5f;
			break;
		default:
			Debug.Log("WRONG POS");
			break;
		}
		// Clamps y so the waypoint is never below the unit for slot 0 and never above it for other
		// slots.
		if (Model.PlayerSlotBelongingTo == 0) {
			if (overlapPos.y < this.transform.position.y) {
				overlapPos.y = this.transform.position.y;
			}
		} else {
			if (overlapPos.y > this.transform.position.y) {
				overlapPos.y = this.transform.position.y;
			}
		}
		return overlapPos;
	}

	/// <summary>
	/// Spawns a waypoint from the prefab at the given position and makes it the new path head; this
	/// needs waypointPrefab to carry a Waypoint component and PathToTarget to be non-null.
	/// </summary>
	void makeWaypoint(Vector3 targetPos)
	{
		Debug.Log ("CREATED WAY POINT");
		GameObject wp = GameObject.Instantiate (waypointPrefab);
		wp.transform.position = targetPos;
		Debug.Log (wp.transform.position + " as new waypoint");
		PathToTarget.Insert(0,wp.GetComponent<Waypoint>());
	}

	}
