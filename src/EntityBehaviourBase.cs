using UnityEngine;

/// <summary>
/// Base class for all behaviours that are part of an Entity. Could either be assigned to a handler with models view or controller
/// </summary>
public abstract class EntityBehaviourBase<T> : MonoBehaviour, IEntityBehaviour<T>
    where T : MonoBehaviour {

    /// <summary>
    /// Notifies when <c>IsEnabled</c> changes
    /// </summary>
    public event System.Action<bool> OnIsEnabledChanged = delegate { };

    /// <summary>
    /// The identifier for the behaviour. Used for debugging etc.
    /// </summary>
    public abstract string BehaviourId { get; }

    /// <summary>
    /// Is the behaviour enabled? Shortcut to quick enable/disable a behaviour (eg. a weapon)
    /// </summary>
    public bool IsEnabled { get; private set; }

    /// <summary>
    /// the EntityModel is the main shared class which holds and knows about an entity
    /// </summary>
    protected EntityModel Model;
    
    /// <summary>
    /// Is the behaviour currently used by a ghost entity. (For arena entity dummys)
    /// </summary>
    public bool _usedByGhost;
    
    /// <summary>
    /// Read-only view of the serialized _usedByGhost flag.
    /// </summary>
    public bool UsedByGhost {
        get { return _usedByGhost; }
    }

    /// <summary>
    /// access the behaviour handler. But need to be cast manually
    /// from T (wich extends MonoBehaviour) to its actual sub classes.
    /// </summary>
    protected T BehaviourHandler;

    /// <summary>
    /// Both accessors return null when the handler is of the other type.
    /// </summary>
    protected EntityController HandlerAsController { get { return this.BehaviourHandler as EntityController; } }
    protected EntityView HandlerAsView { get { return this.BehaviourHandler as EntityView; } }

    // intialize the model and model handler for this behaviour. The sub class should
    // have access to both
    public void Initialize(EntityModel model, T behaviourHandler) {
        // Ghost entities only set up behaviours flagged for ghosts. Otherwise Model stays null,
        // and HandleUpdate, SetEnabled and OnDestroy all do nothing.
        if(model.IsGhost && !UsedByGhost) {
            return;
        }
        
        Setup(model, behaviourHandler);
    }

    /// <summary>
    /// Overrides must call this first so Model and BehaviourHandler are set before they use them.
    /// </summary>
    protected virtual void Setup(EntityModel model, T behaviourHandler) {
        Model = model;
        Model.OnEntityDropped += HandleEntityDropped;
        Model.OnDeployFinished += HandleEntityDeployed;
        Model.OnStartMoving += HandleStartMoving;
        Model.OnStopMoving += HandleStopMoving;
        Model.OnDestroyed += HandleUnitDesroyed;

        BehaviourHandler = behaviourHandler;
    }

    protected virtual void HandleStartMoving() { }
    protected virtual void HandleStopMoving() { }
    protected virtual void HandleUnitDesroyed(Entity obj) { }

    protected virtual void HandleEntityDeployed() { }
    protected virtual void HandleEntityDropped() { }

    // since the behaviour sub classes can't access the Update flow itself
    // make the update available through an extra update method
    public void HandleUpdate() {
        if(Model != null) {
            UpdateBehaviour();
        }
    }

    protected virtual void UpdateBehaviour() { }
    protected virtual void OnDestroyBehaviour() { }

    // toggle behaviour state
    public virtual void SetEnabled(bool newEnabledState) {
        // Setting the current state again raises no event.
        if(IsEnabled == newEnabledState) { return; }

        // Before Setup the state cannot change and stays false.
        if(Model == null) { return; }

        IsEnabled = newEnabledState;
        // Listeners are notified before the Enabled/Disabled hooks run.
        OnIsEnabledChanged(newEnabledState);

        if(!IsEnabled) {
            BehaviourDisabled();
        } else {
            BehaviourEnabled();
        }
    }

    protected virtual void BehaviourEnabled() { }
    protected virtual void BehaviourDisabled() { }

    // calls the behaviours OnDestroyBehaviour method when the underlying MonoBehaviour gets destroyed
    public void OnDestroy() {
        // Only behaviours that ran Setup have subscriptions to undo. The subclass hook runs before
        // the base unsubscribes.
        if(Model == null) { return; }
        OnDestroyBehaviour();

        Model.OnEntityDropped -= HandleEntityDropped;
        Model.OnDeployFinished -= HandleEntityDeployed;
        Model.OnStartMoving -= HandleStartMoving;
        Model.OnStopMoving -= HandleStopMoving;
        Model.OnDestroyed -= HandleUnitDesroyed;
    }
}
