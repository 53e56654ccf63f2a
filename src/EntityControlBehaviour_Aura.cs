/*
 * Applies the owning entity's configured stat mods to entities of its own player while they are
 * inside a range collider, and removes them when those entities leave or the behaviour is
 * destroyed. Setup subscribes to the collider relay's enter and exit events and turns on the
 * indicator for the owner's player. The handlers ignore colliders without an Entity and entities
 * of other players, then call UpdateStatModTargets with Add or Remove. They also keep
 * EntitiesInAuraRange in step, so OnDestroyBehaviour can undo whatever is still applied.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityControlBehaviour_Aura : EntityBehaviourBase<EntityController> 
{
    [SerializeField]
    private Collider2D RangeCollider;

    /// <summary>
    /// Each mapping picks an entry of the owner's EntityConfig.StatModEffects by StatModIndex and
    /// says whether it goes on the target's attack handlers or on its model.
    /// </summary>
    public List<StatModTargetIndexMapping> StatModTargetInfos;
    /// <summary>
    /// Indexed through GetAuroIndexForPlayer, which returns 0 for Player1 and 1 for any other slot,
    /// so Setup needs at least two entries here.
    /// </summary>
    public List<GameObject> AuraIndicators;

    /// <summary>
    /// Holds same-player entities that entered and have not yet left; Setup recreates it empty.
    /// </summary>
    public List<Entity> EntitiesInAuraRange;

    public override string BehaviourId
    {
        get
        {
            return "Aura";
        }
    }

    protected override void OnDestroyBehaviour()
    {
        // Every mod granted through StatModTargetInfos is taken off each entity here.
        foreach (Entity entityInAura in this.EntitiesInAuraRange)
        {
            this.UpdateStatModTargets(entityInAura, SatModModifyType.Remove);
        }
    }

    /// <summary>
    /// Looked up on the range collider's GameObject at every access, so Setup runs the GetComponent
    /// call three times; when the relay is absent it logs an error and returns null.
    /// </summary>
    private Triggerable2DColliderRelay ColliderRelay
    {
        get
        {
            Triggerable2DColliderRelay colliderRelay = RangeCollider.gameObject.GetComponent<Triggerable2DColliderRelay>();

            if (colliderRelay == null)
            {
                Debug.LogError(": Couldn't find aura range collider relay!");
            }

            return colliderRelay;
        }
    }

    protected override void Setup(EntityModel model, EntityController controller)
    {
        base.Setup(model, controller);

        this.EntitiesInAuraRange = new List<Entity>();

        // Without a relay no entity is ever tracked, but the indicator below is still switched on.
        if (this.ColliderRelay != null)
        {
            this.ColliderRelay.OnTrigger2DColliderEnter += this.HandleColliderEntered;
            this.ColliderRelay.OnTrigger2DColliderExit += this.HandleColliderLeft;
        }

        int auraIndicatorIndex = this.GetAuroIndexForPlayer(this.Model.PlayerSlotBelongingTo);
        this.AuraIndicators[auraIndicatorIndex].SetActive(true);
    }

    /// <summary>
    /// Player1 maps to 0; Player2, Neutral or any other slot maps to 1.
    /// </summary>
    private int GetAuroIndexForPlayer(PlayerSlot slot)
    {
        if (slot == PlayerSlot.Player1)
        {
            return 0;
        }
        
        return 1;
    }

    private void HandleColliderEntered(Collider2D collider)
    {
        Entity entity = this.GetEntityFromCollider(collider);

        if (entity == null)
        {
            return;
        }

        // Only entities of the aura owner's own player receive the mods; enemies and neutral
        // entities are skipped.
        if (entity.Model.PlayerSlotBelongingTo != this.Model.PlayerSlotBelongingTo)
        {
            return;
        }

        this.UpdateStatModTargets(entity, SatModModifyType.Add);
        this.EntitiesInAuraRange.Add(entity);
    }

    private void HandleColliderLeft(Collider2D collider)
    {
        Entity entity = this.GetEntityFromCollider(collider);

        if (entity == null)
        {
            return;
        }

        // Uses the same filter as on enter, so each Remove matches an earlier Add.
        if (entity.Model.PlayerSlotBelongingTo != this.Model.PlayerSlotBelongingTo)
        {
            return;
        }

        this.UpdateStatModTargets(entity, SatModModifyType.Remove);
        this.EntitiesInAuraRange.Remove(entity);
    }

    /// <summary>
    /// For each mapping, an AttackHandlers target adds or removes the selected mod on every attack
    /// handler of the entity. A Model target adds it to the entity model with this behaviour as
    /// origin and removes it without passing an origin.
    /// </summary>
    private void UpdateStatModTargets(Entity entity, SatModModifyType type)
    {
        foreach (StatModTargetIndexMapping infoMapping in this.StatModTargetInfos)
        {
            switch (infoMapping.StatModTarget)
            {
                case StatModTargetType.AttackHandlers:
                    {
                        foreach (AttackHandler attackHandler in entity.Model.AttackHandlers)
                        {
                            if (type == SatModModifyType.Add)
                            {
                                attackHandler.AddStatMod(this.Model.EntityConfig.StatModEffects[infoMapping.StatModIndex]);
                            }
                            else if (type == SatModModifyType.Remove)
                            {
                                attackHandler.RemoveStatMod(this.Model.EntityConfig.StatModEffects[infoMapping.StatModIndex]);
                            }
                        }

                        break;
                    }
                case StatModTargetType.Model:
                    {                       
                        if (type == SatModModifyType.Add)
                        {
                           entity.Model.AddStatMod(this.Model.EntityConfig.StatModEffects[infoMapping.StatModIndex], OriginDefinition.GetStandardBehaviourOrigin(this.BehaviourId, this.Model.OwnEntity));
                        }
                        else if (type == SatModModifyType.Remove)
                        {
                            entity.Model.RemoveStatMod(this.Model.EntityConfig.StatModEffects[infoMapping.StatModIndex]);
                        }

                        break;
                    }
            }
        }
    }

    private Entity GetEntityFromCollider(Collider2D collider)
    {
        return collider.gameObject.GetComponent<Entity>();
    }
}
