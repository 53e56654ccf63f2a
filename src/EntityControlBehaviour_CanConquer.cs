/*
 * Keeps the model's EntityToConquer pointing at a conquerable entity that the owner's body is
 * touching. Setup takes the relay from the owning entity. On every enter or exit it re-scans all
 * entities in the collider instead of tracking the one that changed. It takes the first entity
 * with IsConquerable set, or null when none remains.
 */
using UnityEngine;

public class EntityControlBehaviour_CanConquer : EntityBehaviourBase<EntityController> 
{
    private Triggerable2DColliderRelay BodyColliderRelay;

    public override string BehaviourId
    {
        get
        {
            return "CanConquer";
        }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        this.BodyColliderRelay = this.Model.OwnEntity.GetComponent<Triggerable2DColliderRelay>();
        this.BodyColliderRelay.OnTrigger2DColliderEnter += this.UpdateCurrentlyConqueredEntity;
        this.BodyColliderRelay.OnTrigger2DColliderExit += this.UpdateCurrentlyConqueredEntity;
    }

    private void UpdateCurrentlyConqueredEntity(Collider2D enteringCollider)
    {
        Entity entityToConquer = this.FindTouchedConcquerableEntitites();
        this.Model.EntityToConquer = entityToConquer;
    }

    private Entity FindTouchedConcquerableEntitites()
    {
        foreach(Entity entityInColider in this.BodyColliderRelay.EntitiesInCollider)
        {
            if(entityInColider.Model.IsConquerable)
            {
                return entityInColider;
            }
        }

        return null;
    }
}
