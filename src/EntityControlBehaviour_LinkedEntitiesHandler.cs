/*
 * Keeps an entity on the same player side as the entities it depends on. After deployment it
 * listens for side switches on each of those entities. When one fires and the action is
 * MatchPlayerSideWithLinkedEntities, the entity switches to the side they all share, which is
 * Neutral when they disagree.
 */
using UnityEngine;
using Warzone.System;

public class EntityControlBehaviour_LinkedEntitiesHandler : EntityBehaviourBase<EntityController> {


	public LinkedEntitiesActions LinkedEntitiesAction;

	public override string BehaviourId {
		get {
			return "LinkedEntitiesHandler";
		}
	}

	protected override void Setup (EntityModel model, EntityController behaviourHandler) {
		base.Setup (model, behaviourHandler);
	}

	protected override void HandleEntityDeployed () {
		foreach (var entity in Model.PlayerSideDependentEntities){
			entity.Model.OnSwitchPlayerSide += HandleEntityDependentOnSwitchedPlayerSide;
		}
	}

	void HandleEntityDependentOnSwitchedPlayerSide () {
		switch (LinkedEntitiesAction) {
			case LinkedEntitiesActions.MatchPlayerSideWithLinkedEntities:
				PlayerSlot sharedPlayerSide = GetSharedPlayerSide ();
				if (sharedPlayerSide != Model.PlayerSlotBelongingTo) {
					Model.SwitchPlayer (sharedPlayerSide);
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Example: dependents on Player2 and Player2 give Player2; Player2 and any other slot give
	/// Neutral; an empty list also gives Neutral.
	/// </summary>
	PlayerSlot GetSharedPlayerSide () {
		PlayerSlot sharedPlayerSide = PlayerSlot.Neutral;
		for (int i = 0; i < Model.PlayerSideDependentEntities.Count; i++){
			if (i == 0) {
				sharedPlayerSide = Model.PlayerSideDependentEntities [i].Model.PlayerSlotBelongingTo;
			} else if (Model.PlayerSideDependentEntities [i].Model.PlayerSlotBelongingTo != sharedPlayerSide) {
				sharedPlayerSide = PlayerSlot.Neutral;
			}
		}
		return sharedPlayerSide;
	}

	protected override void OnDestroyBehaviour () {
		foreach (var entity in Model.PlayerSideDependentEntities){
			entity.Model.OnSwitchPlayerSide -= HandleEntityDependentOnSwitchedPlayerSide;
		}
	}


}
