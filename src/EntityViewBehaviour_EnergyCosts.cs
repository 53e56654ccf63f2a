/*
 * Hooks the entity-dropped notification to CreateEnergyCostsElement. Teardown needs no cleanup
 * because nothing is subscribed here.
 */
using UnityEngine;
using Warzone;

public class EntityViewBehaviour_EnergyCosts : EntityBehaviourBase<EntityView>
{
    public override string BehaviourId
    {
        get { return "EnergyCosts"; }
    }

    private void CreateEnergyCostsElement()
    {
        
    }

    protected override void HandleEntityDropped()
    {
        CreateEnergyCostsElement();
    }

    protected override void OnDestroyBehaviour()
    {
        
    }
}
