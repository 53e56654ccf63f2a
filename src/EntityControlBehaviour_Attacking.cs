/*
 * Drives an entity's attack handlers. It sets up each handler with the weapon config for its type,
 * then updates them every frame while the behaviour is enabled and activated and the entity isn't
 * stunned. Activation follows the current game mode's mapping: it is immediate, or it waits for
 * the first damage taken or the destruction of a base tower of the owning player. Events switch
 * which handlers may fire: the Attacking state opens primary weapons, any other state closes them,
 * deployment opens secondary weapons, and destruction closes all until a revive.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class EntityControlBehaviour_Attacking : EntityBehaviourBase<EntityController> {
    private const string LOG_TAG = "EntityControlBehaviour_Attacking";

    public override string BehaviourId { get { return "Attacking"; } }

    public List<GameModeToActivationTypeMapping> ActivationTypePerGameMode;
    
    private bool _isActivated = false;
    /// <summary>
    /// Setting this also writes Model.CanAttack, so the model tracks activation.
    /// </summary>
    private bool IsActivated { 
        get { return _isActivated; }
        set {
            _isActivated = value;
            Model.CanAttack = _isActivated;
        } 
    }

    // multiplayer
    private bool HandlersAllowedToAttack;
    private Player PlayerBelongingTo;

    private AttackActivationType TypeForCurrentMode {
        get {
            // Picks the mapping whose GameMode equals the current match's game mode.
            return ActivationTypePerGameMode.Find(x => x.GameMode == GameManager.Instance.CurrentMatchConfig.GameMode).
                ActivationType;
        }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler) {
        base.Setup(model, behaviourHandler);
        
        ConnectEvents();

        // Only the Always type starts activated; the other types wait for one of the one-shot
        // handlers below.
        IsActivated = TypeForCurrentMode == AttackActivationType.Always;

        if(Model.AttackHandlers == null || Model.AttackHandlers.Count == 0) {
            Debug.LogError("EntityControlBehaviour_Attacking: No attack handlers defined for attack behaviour!");
            return;
        }

        // All handlers start closed; the Attacking state and deployment open them later.
        HandlersAllowedToAttack = false;
        PlayerBelongingTo = Level.Instance.GetPlayerForSlot(Model.PlayerSlotBelongingTo);

        foreach(AttackHandler handler in Model.AttackHandlers) {
            WeaponConfig attackConfig = GetConfigForAttack(handler.WeaponType);

            handler.Setup(attackConfig, Model);
        }
        
        // global enabled is false, after switching containers to show attack range, etc, we silently enable it if we 
        // are already deployed
        SetAttackHandlerState(HandlersAllowedToAttack);

        
        // check for mode specific activation type
        if(TypeForCurrentMode == AttackActivationType.OnDamageTaken || 
           TypeForCurrentMode == AttackActivationType.DamageTakenOrTowerDestroyed) {
            // The damage and tower subscriptions are one-shot: each handler unsubscribes itself
            // before activating.
            Model.OnEntityDamaged += HandleEntityDamaged;
        }

        if(TypeForCurrentMode == AttackActivationType.OnBaseTurretDestroyed ||
           TypeForCurrentMode == AttackActivationType.DamageTakenOrTowerDestroyed) {
            PlayerBelongingTo.OnBaseTowerDestroyed += HandleTowerDestroyed;
        }

        Model.OnDestroyed += HandleEntityDestroyed;
        Model.OnRevive += HandleEntityRevived;
    }

    private void HandleTowerDestroyed(PlayerSlot ignoredSlot, float ignoredTowerCount) {
        PlayerBelongingTo.OnBaseTowerDestroyed -= HandleTowerDestroyed;
        IsActivated = true;
    }

    private void HandleEntityRevived() {
        // HandleEntityDestroyed removed itself on death, so it is re-added here to catch the next
        // death.
        Model.OnDestroyed += HandleEntityDestroyed;
        SetAttackHandlerState(true);
    }

    private void HandleEntityDestroyed(Entity obj) {
        Model.OnDestroyed -= HandleEntityDestroyed;
        HandlersAllowedToAttack = false;
        SetAttackHandlerState(false);
    }

    private void HandleEntityDamaged(Entity ignoredEntity, float value, bool selfDamage) {
        Model.OnEntityDamaged -= HandleEntityDamaged;
        IsActivated = true;
    }

    private void ConnectEvents() {
        Model.OnCurrentActionStateChanged += HandleEntityActionStateChanged;
    }

    // allow or disallow attacking
    private void HandleEntityActionStateChanged(EntityActionState newState) {
        if(!IsEnabled) { return; }

        switch(newState) {
            case EntityActionState.Attacking:
                HandleStartAttacking();
                break;
            default:
                HandleStopAttacking();
                break;
        }
    }

    public WeaponConfig GetConfigForAttack(WeaponType weaponType) {
        return Model.EntityConfig.WeaponConfigs[weaponType];
    }

    protected override void UpdateBehaviour() {
        // Stunned or not-yet-activated entities keep their handler states but don't update them.
        if(!IsEnabled || Model.IsStunned || !IsActivated) { return; }

        // update all handler regardless of behaviour state, since they also check their own internal state
        UpdateAttackHandlers();
    }

    private void HandleStartAttacking() {
        SetPrimaryAttackHandlersAllowedToAttackState(true);
    }

    private void HandleStopAttacking() {
        SetPrimaryAttackHandlersAllowedToAttackState(false);
    }

    private void SetPrimaryAttackHandlersAllowedToAttackState(bool newState) {
        SetAttackHandlerState(newState, WeaponType.Primary);
    }

    /// <summary>
    /// With no filter, the shared HandlersAllowedToAttack flag is updated and every handler is
    /// switched. A filter changes only handlers of that weapon type and leaves the flag alone. A
    /// handler changes only when its PlayerSideFilter contains the owner's slot, so a weapon
    /// limited to one slot stays as it was on entities of the other side.
    /// </summary>
    private void SetAttackHandlerState(bool newState, WeaponType handlerFilter = WeaponType.None) {
        if(handlerFilter == WeaponType.None) {
            HandlersAllowedToAttack = newState;
        }

        List<AttackHandler> handlers = Model.AttackHandlers;
        if(handlerFilter != WeaponType.None) {
            handlers = Model.AttackHandlers.FindAll(x => x.WeaponType == handlerFilter);
        }

        foreach(AttackHandler handler in handlers) {
            if(handler.AttackConfig.PlayerSideFilter.Contains(Model.PlayerSlotBelongingTo)) {
                handler.AttackingAllowed = newState;
            }
        }
    }

    private void UpdateAttackHandlers() {
        if(!IsEnabled) { return; }

        foreach(AttackHandler handler in Model.AttackHandlers) {
            handler.UpdateAttack();
        }
    }

    protected override void BehaviourEnabled() {
    }

    // maybe a little bit hacky if we need it like this
    protected override void HandleEntityDeployed() {
        SetAttackHandlerState(true, WeaponType.Secondary);
    }

    protected override void OnDestroyBehaviour() {
        Model.OnDestroyed -= HandleEntityDestroyed;
        Model.OnEntityDamaged -= HandleEntityDamaged;
        Model.OnCurrentActionStateChanged -= HandleEntityActionStateChanged;
        
        if(PlayerBelongingTo != null) {
            PlayerBelongingTo.OnBaseTowerDestroyed -= HandleTowerDestroyed;
        }
        
        // Closes every handler so none keeps attacking after the behaviour is gone.
        SetAttackHandlerState(false);
    }
}
