/*
 * Sends a unit to the waypoint nearest the closest base building of the enemy player. It retargets
 * whenever that building is destroyed or its waypoint is reached. It starts on deployment rather
 * than on drop. When the enemy has no base buildings left, it clears every target and disables
 * itself. A destroyed-event subscription is held on the currently targeted building and removed on
 * retarget, unit destruction or teardown.
 */
using System.Collections.Generic;
using UnityEngine;


public class EntityControlBehaviour_GotoClosestBaseBuilding : EntityControlBehaviour_GoToWaypoint {

	public Entity TargetedBaseBuilding;

	/// <summary>
	/// Copied at deployment so the null-model warning can still identify the unit.
	/// </summary>
	public string stashedEntityId;
	public int stashedPhotonId;

	private bool HandledDestroy = false;

	public override string BehaviourId {
		get {
			return "GotoClosestBaseBuilding";
		}
	}

	#region Overrides

	protected override void FindTargetAndTraversal () {
		if (Model == null) {
			Debug.LogWarning ("Model of " + stashedPhotonId + "/" + stashedEntityId + " is null!");
			return;
		}
		Player enemyPlayer = Level.Instance.GetPlayerForSlot (Player.GetEnemySlotForSlot (Model.PlayerSlotBelongingTo));
		// With no enemy buildings left, it unsubscribes, clears all targets and stops.
		if (enemyPlayer.BaseEntitites == null || enemyPlayer.BaseEntitites.Count == 0) {
			TargetWaypoint = null;
			if (TargetedBaseBuilding != null && TargetedBaseBuilding.Model != null){
				TargetedBaseBuilding.Model.OnDestroyed -= HandleCurrentlyTargetedBuildingDestroyed;
			}
			TargetedBaseBuilding = null;
			Model.CurrentMoveTarget = null;
			Model.MoveTarget = null;
			SetEnabled (false);
			return;
		}

		// The currently targeted building is excluded from the candidates, so a retarget picks a
		// different one; on null, the previous TargetWaypoint stays in place.
		TargetedBaseBuilding = FindClosestBaseBuildingOfPlayer (enemyPlayer);
		if (TargetedBaseBuilding == null) {
			Debug.LogWarning ("Couldnt find any base building to target!");
			return;
		}
		TargetedBaseBuilding.Model.OnDestroyed += HandleCurrentlyTargetedBuildingDestroyed;

		Waypoint closestWP = WaypointHandler.Instance.FindClosestWaypoint (TargetedBaseBuilding.transform.position);
		TargetWaypoint = closestWP;
	}

	private void HandleCurrentlyTargetedBuildingDestroyed (Entity entity) {
		entity.Model.OnDestroyed -= HandleCurrentlyTargetedBuildingDestroyed;
		FindTargetAndTraversal ();
		StartMoving ();
	}

	private Entity FindClosestBaseBuildingOfPlayer (Player player) {
		List<Entity> possibleBaseBuildings = new List<Entity>();
		player.BaseEntitites.ForEach (x => {
			if (x !=TargetedBaseBuilding) {
				possibleBaseBuildings.Add (x);
			}
		});
		// Chooses by straight-line distance from the unit's position.
		Entity closestBuilding = possibleBaseBuildings.GetElementWithLowestValue (x => Vector3.Distance (x.transform.position, Model.OwnEntity.transform.position));
		return closestBuilding;
	}

	/// <summary>
	/// Re-applies the move target on every update, so a new TargetWaypoint takes effect on the next
	/// frame.
	/// </summary>
	protected override void UpdateBehaviour () {
		if (!IsEnabled) {
			return;
		}
		if (TargetWaypoint != null){
			Model.CurrentMoveTarget = TargetWaypoint.gameObject;
		}
	}

	protected override void HandleUnitDesroyed (Entity obj) {
		HandledDestroy = true;
		if (TargetedBaseBuilding != null){
			TargetedBaseBuilding.Model.OnDestroyed -= HandleCurrentlyTargetedBuildingDestroyed;
		}
	}

	protected override void OnDestroyBehaviour () {
		if (TargetedBaseBuilding != null){
			TargetedBaseBuilding.Model.OnDestroyed -= HandleCurrentlyTargetedBuildingDestroyed;
		}
	}

	/// <summary>
	/// Unlike the base, reaching the waypoint retargets instead of stopping; StartMoving is not
	/// called here, and UpdateBehaviour applies the new waypoint on the next update.
	/// </summary>
	protected override void HandleReachedTarget () {
		if (TargetedBaseBuilding != null){
			TargetedBaseBuilding.Model.OnDestroyed -= HandleCurrentlyTargetedBuildingDestroyed;
		}
		FindTargetAndTraversal ();
	}

	/// <summary>
	/// Overridden empty, so dropping does not run the base's MoveTarget-based planning; planning
	/// starts at deployment instead.
	/// </summary>
	protected override void HandleEntityDropped () {
	}

	protected override void HandleEntityDeployed () {
		stashedEntityId = Model.OwnEntity.EntityId;
		stashedPhotonId = Model.OwnEntity.photonView.viewID;

		FindTargetAndTraversal ();
		StartMoving ();
	}
	#endregion


}
