/*
 * Chooses an aggro target from entities inside a circular trigger sized by the config's
 * AggroRange. A collider relay asks TestIfEntityShouldBeTracked about each entity and reports
 * additions and removals. Tracked entities are watched for destruction and health changes, and the
 * candidate list is rebuilt nearest first, with its first entry as the current target. On the
 * master or in single player, updates write that target into the model's aggro and move targets,
 * dropping it when a landmark blocks a ground unit. Other clients only follow the target they were
 * sent. An optional stat mod is held while a target exists.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class EntityControlBehaviour_Aggroable : EntityBehaviourBase<EntityController> {
    private const string LOG_TAG = "EntityBehaviour_Aggroable";

    public override string BehaviourId { get { return "Aggroable"; } }

    public CircleCollider2D AggroRangeCollider;
    
    private Triggerable2DColliderRelay _colliderRelay;
    private WeaponTargetType TrackedTargetsType { get { return Model.EntityConfig.WeaponTargetType; } }
    
    private Triggerable2DColliderRelay ColliderRelay {
        get {
            // Fetched lazily and cached, so the AggroRangeCollider must carry a
            // Triggerable2DColliderRelay before first use.
            if(_colliderRelay == null) {
                _colliderRelay = AggroRangeCollider.GetComponent<Triggerable2DColliderRelay>();
            }
            return _colliderRelay;
        }
    }
    
    public List<Entity> TargetedEntities;
    public List<Entity> EntitiesInRange { get { return ColliderRelay.EntitiesInCollider; } }
    
    /// <summary>
    /// TargetedEntities is kept sorted nearest first, so index 0 is the current target; an empty or
    /// null list means none.
    /// </summary>
    private Entity CurrentlyTargetedEntity {
        get {
            if(TargetedEntities != null && TargetedEntities.Count > 0) {
                return TargetedEntities[0];
            }
            return null;
        }
    }
    
    /// <summary>
    /// When true, AggroStatModIndex selects the StatModEffects entry that is applied while a target
    /// exists, and AggroStatModApplied stops it from being added twice.
    /// </summary>
    public bool HasAggroStatMod = false;
    private bool AggroStatModApplied = false;
    public int AggroStatModIndex = -1;

    private UnitType AggroTypes {
        get {
            return Model.EntityConfig.AggroTypes;
        }
    }

    protected override void Setup(EntityModel model, EntityController controller) {
        base.Setup(model, controller);
        
        TargetedEntities = new List<Entity>();

        // The trigger radius follows the config, so AggroRange decides which entities the relay
        // can report.
        AggroRangeCollider.radius = Model.EntityConfig.AggroRange;

        Model.OnCurrentActionStateChanged += HandleCurrentActionStateChanged;

        if(ColliderRelay != null) {
            ColliderRelay.EntityTrackingTestDelegate = TestIfEntityShouldBeTracked;
            ColliderRelay.OnEntityAddedToTrackList += HandleEntityAddedToTrackList;
            ColliderRelay.OnEntityRemovedFromTrackList += HandleEntityRemovedFromTrackList;
        } else {
            Debug.LogError("ECB_Aggroable: Collider Relay is missing!");
        }
    }

    private void HandleCurrentActionStateChanged(EntityActionState newState) {
        if(!IsEnabled) { return; }

        // Entering Moving re-asserts the current target as aggro and move target, but only while
        // the behaviour is enabled.
        if(newState == EntityActionState.Moving) {
            StartMoving();
        }
    }

    private bool TestIfEntityShouldBeTracked(Entity entity) {
        if(entity == null) {
            return false;
        }

        var isSelf = Model.EntityIsSelf(entity);
        var isInRange = EntitiesInRange.Contains(entity);
        // The entity passes when its UnitType shares at least one flag with AggroTypes. The
        // primary weapon's filter and the entity's state must also allow it.
        var isCorrectType = !((entity.Model.EntityConfig.UnitType & AggroTypes) == 0);
        var isHeldByPlayer = entity.Model.CurrentActionState == EntityActionState.HeldByPlayer;
        var isDestroyed = entity.Model.IsDestroyed;
        var weaponConfig = Model.EntityConfig.WeaponConfigs.GetValueOrNull(WeaponType.Primary);
        var validTarget = WeaponConfig.GetIsAllowedFilterTarget(weaponConfig, entity);
        
        if(isSelf || isInRange || !isCorrectType || Model.IsGhost || isHeldByPlayer || !validTarget || isDestroyed) {
            return false;
        }

        return true;
    }

    private void HandleEntityAddedToTrackList(Entity addedEntity) {
        // These subscriptions are undone on removal, on the tracked entity's destruction and on
        // this entity's destruction.
        addedEntity.Model.OnDestroyed += HandleEntityInRangeKilled;   
        addedEntity.Model.OnCurrentHealthChanged += HandleTrackedEntityHealthChanged;
        UpdateTargetList();
    }
    
    private void HandleTrackedEntityHealthChanged(Entity entity, float oldValue, float newValue, bool selfDamage) {
        WeaponConfig attackConfig = Model.EntityConfig.WeaponConfigs.GetValueOrNull(WeaponType.Primary);
        
        // if healing attack -> if slelected target got fully healed -> find new target
        if(attackConfig != null && attackConfig.WeaponEffectDefinition.WeaponEffectType == WeaponEffectType.HealDamage) {
            if(CurrentlyTargetedEntity == null || CurrentlyTargetedEntity.Model.HasMaxHealth) {
                Model.CurrentAggroTarget = null;
                UpdateTargetList();
                UpdateModelAggroTarget();
            }
        }
    }

    private void HandleEntityRemovedFromTrackList(Entity removedEntity) {
        removedEntity.Model.OnDestroyed -= HandleEntityInRangeKilled;
        removedEntity.Model.OnCurrentHealthChanged -= HandleTrackedEntityHealthChanged;
        
        // The list is rebuilt only when the current target leaves; removing another entity keeps
        // the existing order.
        if(removedEntity == CurrentlyTargetedEntity) {
            UpdateTargetList();
        }
        
        UpdateModelAggroTarget();
    }

    private void UpdateTargetList() {
        var attackConfig = Model.EntityConfig.WeaponConfigs.GetValueOrNull(WeaponType.Primary);
        
        // Candidates are the entities in range that the primary weapon config accepts for this
        // entity.
        List<Entity> entitiesForWeaponTargetType = 
            WeaponConfig.GetWeaponTargetEntitiesFromListForEntity(EntitiesInRange, Model.OwnEntity, attackConfig);
        
         // Sort all available targets by their distance to the entity
        entitiesForWeaponTargetType.Sort(
            delegate(Entity x, Entity y) {
                if(Model == null) { return 0; }
                float distanceToX = (Model.OwnEntity.transform.position - x.transform.position).magnitude;
                float distanceToY = (Model.OwnEntity.transform.position - y.transform.position).magnitude;
                // Distances are truncated to whole units before comparing. For example, 3.7 and
                // 3.2 both become 3 and compare equal, while 4.1 against 2.9 gives 2 and sorts the
                // 2.9 entity first.
                return (int) distanceToX - (int) distanceToY;
        });
        TargetedEntities = entitiesForWeaponTargetType;
    }

    private void HandleEntityInRangeKilled(Entity entity) {
        // silently remove
        Model.CurrentAggroTarget = null;

        if(entity == null || entity.Model == null) {
            Debug.LogError("Aggroable -> HandleEntityInRangeKilled: entity is null: " + (entity == null));
            if(entity != null) {
                Debug.LogError("and model is null: " + (entity.Model == null));
            }
            return;
        }

        // Unsubscribing here stops the destroyed entity's events from calling back into this
        // behaviour.
        entity.Model.OnDestroyed -= HandleEntityInRangeKilled;
        entity.Model.OnCurrentHealthChanged -= HandleTrackedEntityHealthChanged;
    }

    private Entity GetEntityFromCollider(Collider2D collider) {
        return collider.gameObject.GetComponent<Entity>();
    }

    protected override void UpdateBehaviour() {

        // client visualize aggro target
        if(GameManager.IsMultiplayer && !PhotonNetwork.isMasterClient) {
            // Non-master clients skip the enabled and target checks. Their aggro target comes from
            // Entity.RPCSyncAggroTarget and is only mirrored into the move target.
            UpdateModelAggroTarget();
            UpdateAggroStatMod();
            return;
        }

        UpdateAggroStatMod();

        // On the master the model is updated here only while the behaviour is enabled and a target
        // exists; otherwise the model's targets are left unchanged by this path.
        if(!IsEnabled || CurrentlyTargetedEntity == null) { 
            return; 
        }

        // if still in movable state
        UpdateModelAggroTarget();
    }

    // calculate the amount of aggroed units for the owner player, used for enabled/disabled state of the stat mod
    private void UpdateAggroStatMod() {
        if(!HasAggroStatMod) { return; }

        // Example: with AggroStatModIndex 2, the third entry of StatModEffects is added when a
        // target appears and removed when none is left.
        string statName = Model.EntityConfig.StatModEffects[AggroStatModIndex].StatName;

        if(CurrentlyTargetedEntity != null) {
            if(!AggroStatModApplied) {
                Model.AddStatMod(Model.EntityConfig.StatModEffects[AggroStatModIndex], 
                    OriginDefinition.GetStandardBehaviourOrigin("Aggroable", Model.OwnEntity));
                AggroStatModApplied = true;
            }
        } else if(AggroStatModApplied) {
            Model.RemoveStatMod(Model.EntityConfig.StatModEffects[AggroStatModIndex]);
            AggroStatModApplied = false;
        }
    }

    private void UpdateModelAggroTarget() {
        if(GameManager.IsMultiplayer && !PhotonNetwork.isMasterClient) {
            if(Model.CurrentAggroTarget != null) {
                Model.CurrentMoveTarget = Model.CurrentAggroTarget.gameObject;
            }
            return;
        }

        if(CurrentlyTargetedEntity != null) {
            // Ground units can't aim through landmarks, remove our target if one is in the way
            if((Model.EntityConfig.UnitType == UnitType.Ground)) {
                Vector3 entityPos = Model.OwnEntity.transform.position;
                Vector3 targetPos = CurrentlyTargetedEntity.transform.position;

                // are landmarks between own entity and target
                bool cantAimAtTarget = Physics2DHelper.RaycastHitsColliderWithLayer(entityPos, 
                    targetPos, 
                    "Landmarks");
                
                // A blocked line clears the aggro target but leaves the move target as it was.
                if(cantAimAtTarget) {
                    Model.CurrentAggroTarget = null;
                    return;
                }
            }
            
            Model.CurrentAggroTarget = CurrentlyTargetedEntity;

            // only register current move target when behaviour is enabled
            // This avoids the buildings will target each other and switch their walk state
            if(IsEnabled) {
                Model.CurrentMoveTarget = CurrentlyTargetedEntity.gameObject;
            }
        }
    }

    protected override void BehaviourEnabled() {
        StartMoving();
    }

    protected override void BehaviourDisabled() {
        StopMoving();
    }

    private void StartMoving() {
        if(CurrentlyTargetedEntity == null) { return; }
        Model.CurrentAggroTarget = CurrentlyTargetedEntity;
        Model.CurrentMoveTarget = CurrentlyTargetedEntity.gameObject;
    }

    private void StopMoving() {
        // Clearing the list makes the current target null until UpdateTargetList runs again on the
        // next relay or health event.
        TargetedEntities.Clear();
        Model.CurrentAggroTarget = null;
        Model.CurrentMoveTarget = null;
    }

    protected override void OnDestroyBehaviour() {
        if(Model != null) {
            Model.OnCurrentActionStateChanged -= HandleCurrentActionStateChanged;
        }

        if(ColliderRelay != null) {
            ColliderRelay.OnEntityAddedToTrackList -= HandleEntityAddedToTrackList;
            ColliderRelay.OnEntityRemovedFromTrackList -= HandleEntityRemovedFromTrackList;
        }

        // Unhooks every entity still in range, whose events would otherwise keep calling into this
        // destroyed behaviour.
        foreach(Entity entity in EntitiesInRange) {
            if(entity != null && entity.Model != null) {
                entity.Model.OnDestroyed -= HandleEntityInRangeKilled;
                entity.Model.OnCurrentHealthChanged -= HandleTrackedEntityHealthChanged;
            }
        }
    }

    // death
    protected override void HandleUnitDesroyed(Entity thisEntity) {
        // Does the same unhooking as OnDestroyBehaviour when this entity dies, so a dead entity
        // stops reacting to tracking changes and its neighbours' events.
        if(Model != null) {
            Model.OnCurrentActionStateChanged -= HandleCurrentActionStateChanged;
        }
        
        if(ColliderRelay != null) {
            ColliderRelay.OnEntityAddedToTrackList -= HandleEntityAddedToTrackList;
            ColliderRelay.OnEntityRemovedFromTrackList -= HandleEntityRemovedFromTrackList;
        }

        foreach(Entity entity in EntitiesInRange) {
            if(entity != null && entity.Model != null) {
                entity.Model.OnDestroyed -= HandleEntityInRangeKilled;
                entity.Model.OnCurrentHealthChanged -= HandleTrackedEntityHealthChanged;
            }
        }
    }
}
