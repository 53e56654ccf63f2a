/*
 * Drives an entity with a behaviour tree chosen by BehaviourTreeId. Setup builds the tree from a
 * fixed id table and binds it to the owning entity. UpdateBehaviour then ticks it on every update
 * once the entity has deployed, as long as the behaviour is enabled. Disabling the behaviour puts
 * the model back into the Idle state.
 */
using UnityEngine;

public class EntityControlBehaviour_BehaviourTree : EntityBehaviourBase<EntityController>
{
    private const string LOG_TAG = "EntityControlBehaviour_BehaviourTree";    
    public string BehaviourTreeId;

    private IBehaviourTree HandledBehaviourTree;

    /// <summary>
    /// Stays false until HandleEntityDeployed sets it. HandleEntityDropped leaves it unchanged, so
    /// an entity that is dropped but not yet deployed does not tick.
    /// </summary>
    private bool HandleTree;

    public override string BehaviourId
    {
        get
        {
            return "BehaviourTree";
        }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);

        IBehaviourTree treeToUse = GetBehaviourTree(this.BehaviourTreeId);
        treeToUse.Setup(this.Model.OwnEntity);

        this.HandledBehaviourTree = treeToUse;
    }

    /// <summary>
    /// Each known id creates a fresh tree instance. Any other id, null included, throws, so a
    /// misconfigured id fails during Setup rather than at the first tick.
    /// </summary>
    private IBehaviourTree GetBehaviourTree(string id)
    {
        switch (id)
        {
            case "DummyUnit":
                return new DummyUnitBehaviourTree();
            case "DummyBuilding":
                return new DummyBuildingBehaviourTree();
            case "Artillery":
                return new ArtilleryBehaviourTree();
            case "RocketTower":
                return new RocketTowerBehaviourTree();
            case "ConquestLaserTower":
                return new ConquestLaserTowerBehaviourTree();
            case "Mech":
                return new MechBehaviourTree();
            case "MeleeTrooper":
                return new MeleeTrooperBehaviourTree();
            case "TheDarkTower":
                return new TheDarkTowerBehaviourTree();
            default:
                throw new System.Exception("EntityControlBehaviour_BehaviourTree: Cannot find behaviour tree for Id: " + id);
        }
    }

    protected override void HandleEntityDeployed()
    {
        this.HandleTree = true;
    }

    protected override void HandleEntityDropped()
    {
    }

    protected override void UpdateBehaviour()
    {
        if (!this.IsEnabled || !this.HandleTree)
        {
            return;
        }

        this.TickBehaviourTree();
    }

    private void TickBehaviourTree()
    {
        this.HandledBehaviourTree.TickBehaviour();
    }

    protected override void BehaviourDisabled()
    {
        this.Model.CurrentActionState = EntityActionState.Idle;
    }
}
