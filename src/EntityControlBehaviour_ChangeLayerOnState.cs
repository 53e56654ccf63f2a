/*
 * Moves the owning entity's GameObject to a named layer whenever the model enters an action state
 * listed in LayerChangesPerState. The handler is attached in Setup and removed when the unit is
 * destroyed, and states without a mapping leave the layer unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class StateToLayerMapping
{
    public EntityActionState State;
    public string LayerName;
}

public class EntityControlBehaviour_ChangeLayerOnState : EntityBehaviourBase<EntityController> 
{
    public List<StateToLayerMapping> LayerChangesPerState;

    public override string BehaviourId
    {
        get
        {
            return "ChangeLayerOnState";
        }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        this.Model.OnCurrentActionStateChanged += this.HandleModelChangedState;
    }

    private void HandleModelChangedState(EntityActionState newState)
    {
        if(this.LayerChangesPerState == null || this.LayerChangesPerState.Count == 0)
        {
            return;
        }

        // Find returns the first matching entry, so if a state is listed twice only the earlier
        // layer is used.
        StateToLayerMapping layerMapping = this.LayerChangesPerState.Find((StateToLayerMapping x)=> { return x.State == newState; });

        if(layerMapping != null)
        {
            this.Model.OwnEntity.gameObject.layer = LayerMask.NameToLayer(layerMapping.LayerName);
        }
    }

    protected override void HandleUnitDesroyed(Entity obj)
    {
        this.Model.OnCurrentActionStateChanged -= this.HandleModelChangedState;
    }
}
