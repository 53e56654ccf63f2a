/*
 * Marks its entity as a shield at setup, tells the level when the shield is dropped, and turns off
 * the entity's CircleCollider2D when the unit is destroyed.
 */
using UnityEngine;
using Warzone.DefinitionStructs.Enums;

public class EntityControlBehaviour_Shielding : EntityBehaviourBase<EntityController>
{
    public override string BehaviourId
    {
        get
        {
            return "Shielding";
        }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        Model.IsShield = true;
    }

    protected override void HandleEntityDropped()
    {
        Level.Instance.FireOnShieldPlayed();
    }


    protected override void HandleUnitDesroyed(Entity obj)
    {
        //Disable shield collider
        Model.OwnEntity.GetComponent<CircleCollider2D>().enabled = false;
    }
}
