/*
 * On drop, creates a deploy timer for this entity in IngameUI. The OnDestroyed handler removes
 * that timer if the entity is destroyed while still subscribed. Deploying, unit destruction and
 * behaviour teardown each detach the handler, so after deploy the timer is no longer removed from
 * here.
 */
using UnityEngine;

public class EntityViewBehaviour_DeployView : EntityBehaviourBase<EntityView>
{
    public override string BehaviourId
    {
        get { return "DeployView"; }
    }

    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        Model.OnDestroyed += HandleUnitDestroy;
    }

    /// <summary>
    /// Unsubscribes first so the removal runs at most once per subscription.
    /// </summary>
    private void HandleUnitDestroy(Entity ignoredEntity)
    {
        Model.OnDestroyed -= HandleUnitDestroy;
        IngameUI.Instance.RemoveDeployTimerForEntity(Model.OwnEntity);
    }

    protected override void HandleEntityDeployed()
    {
        Model.OnDestroyed -= HandleUnitDestroy;
    }

    protected override void HandleEntityDropped()
    {
        if(IngameUI.Instance != null)
        {
            IngameUI.Instance.CreateDeployTimerForEntity(Model.OwnEntity, true);
        }
    }

    

    protected override void HandleUnitDesroyed(Entity obj)
    {
        Model.OnDestroyed -= HandleUnitDestroy;
    }

    protected override void OnDestroyBehaviour()
    {
        Model.OnDestroyed -= HandleUnitDestroy;
    }
}
