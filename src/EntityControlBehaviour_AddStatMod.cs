/*
 * Applies the stat modifiers listed in the entity config either to the owning player or to the
 * entity itself, at deployment or on a change of player side depending on AddType. On destruction
 * the same list is removed again, and on a side switch the mods move from the old player to the
 * new one. Player energy-over-time mods also raise an on-screen energy element whenever a gain is
 * traced back to this behaviour on this entity.
 */
using UnityEngine;

public class EntityControlBehaviour_AddStatMod : EntityBehaviourBase<EntityController> {
   

    public override string BehaviourId { get { return "AddStatMod"; } }

    public AddType AddType;

    private Player TargetPlayer;

    protected override void Setup(EntityModel model, EntityController controller) {
        
        base.Setup(model, controller);
        
        // Neutral entities have no player, so player-targeted mods are skipped on removal while
        // TargetPlayer stays null.
        TargetPlayer = null;
        if(Level.Instance != null && Model.PlayerSlotBelongingTo != PlayerSlot.Neutral) {
            TargetPlayer = Level.Instance.GetPlayerForSlot(Model.PlayerSlotBelongingTo);
        }

        // make sure to always remove a stat mod
        model.OnDestroyed += RemoveStatMod;
        model.OnSwitchPlayerSide += HandlePlayerSideSwitched;
    }

    private void HandlePlayerSideSwitched() {
        if(AddType == global::AddType.OnPlayerChange) {
            // A switch that destroys the entity has already removed the mods through OnDestroyed.
            if(!Model.DestroyOnSwitchPlayer) {
                RemoveStatMod();
            }
            if(TargetPlayer != null) {
                TargetPlayer.OnGainedEnergyFromStatMod -= HandlePlayerGainedEnergy;
            }
            // The energy listener is unhooked from the old player before re-targeting, so only the
            // new owner's gains produce energy elements.
            TargetPlayer = Level.Instance.GetPlayerForSlot(Model.PlayerSlotBelongingTo);
            AddStatMod();
        }
    }

    private void AddStatMod() {
        foreach(var statModDef in Model.EntityConfig.StatModEffects) {
            // The origin ties each mod to this behaviour and entity; HandlePlayerGainedEnergy
            // compares against these same fields.
            OriginDefinition origin = OriginDefinition.GetStandardBehaviourOrigin(this.BehaviourId, 
                Model.OwnEntity);
            
            switch(statModDef.InfluenceTarget) {
                case InfluenceTarget.Player:
                    TargetPlayer.AddStatMod(statModDef, origin);
                    if(statModDef.StatName == "EnergyOverTime") {
                        TargetPlayer.OnGainedEnergyFromStatMod += HandlePlayerGainedEnergy;
                    }
                    break;
                case InfluenceTarget.Self:
                    Model.AddStatMod(statModDef, origin);
                    break;
            }
        }
    }
    
    private void HandlePlayerGainedEnergy(OriginDefinition origin) {
        // The three checks limit the element to gains from this entity's own behaviour. It is
        // shown as one unit at the entity's position.
        if(origin.Type == OriginType.Behaviour && origin.BehaviourId == BehaviourId &&
            origin.OriginBehaviourEntity == Model.OwnEntity) {
            IngameUI.Instance.CreateEnergyElement(Model.OwnEntity.transform.position.ToVector2(), 
                Model.PlayerSlotBelongingTo, 1);
        }
    }

    /// <summary>
    /// Matches the OnDestroyed signature. The entity argument isn't needed because the mods come
    /// from this model's config.
    /// </summary>
    private void RemoveStatMod(Entity ignoredEntity) {
        RemoveStatMod();
    }
    
    private void RemoveStatMod() {
        foreach(var statModDef in Model.EntityConfig.StatModEffects) {
            switch(statModDef.InfluenceTarget) {
                case InfluenceTarget.Player:
                    if(TargetPlayer != null) {
                        TargetPlayer.RemoveStatMod(statModDef);
                    }
                    break;
                case InfluenceTarget.Self:
                    Model.RemoveStatMod(statModDef);
                    break;
            }
        }
    }

    protected override void HandleEntityDeployed() {
        if(AddType == global::AddType.OnDeploymentFinished) {
            AddStatMod();
        }
    }

    protected override void OnDestroyBehaviour() {
        Model.OnDestroyed -= RemoveStatMod;
        Model.OnSwitchPlayerSide -= HandlePlayerSideSwitched;
        
        if(TargetPlayer != null) {
            TargetPlayer.OnGainedEnergyFromStatMod -= HandlePlayerGainedEnergy;
        }
    }
}
