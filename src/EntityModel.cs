using UnityEngine;
using System;
using System.Collections.Generic;
using TrueSync;

/// <summary>
/// Central Enitity logic class that acts mostly as an event center for an Entity
/// </summary>
public class EntityModel : MonoBehaviour
{
    #region Public properties
    /// <summary>
    /// Getter for primary weapon attack handler
    /// </summary>
    /// <value>The primary weapon attack handlder.</value>
    public AttackHandler PrimaryWeaponAttackHandler
    {
        // The Primary handler is looked up once and cached; if none exists the lookup runs again
        // on every get and returns null.
        get
        {
            // AttackHandlers must already be filled on first access, because Find on a null list
            // throws.
            if (_primaryWeaponAttackHandlder == null)
            {
                _primaryWeaponAttackHandlder = AttackHandlers.Find(x => x.WeaponType == WeaponType.Primary);
            }
            return _primaryWeaponAttackHandlder;
        }
    }

    /// <summary>
    /// The gameobject of the actual unit or building
    /// </summary>
    public GameObject Body;

    /// <summary>
    /// The shadow gameobject
    /// </summary>
    public GameObject Shadow;

    /// <summary>
    /// The root gameobject, normally parent of Body and Shadow
    /// </summary>
	public GameObject RootObject;

    /// <summary>
    /// The Gem/Ruin gameobject that stays behind
    /// </summary>
    public GameObject RuinGO;

    /// <summary>
    /// The attack handler components of the entity
    /// Every attack handler is for a different target type and target range
    /// One entity could have several attack handler if it has different 
    /// attacks, e.g. a primary attack vs ground, and another attack vs air
    /// </summary>
    public List<AttackHandler> AttackHandlers;

    private AttackHandler _primaryWeaponAttackHandlder;

    /// <summary>
    /// The materials per renderer for easy material setup on quick player switch
    /// </summary>
    public List<MaterialsForRendererDefintion> MaterialsPerRenderer;

    /// <summary>
    /// In case this Entity is a minion then this will tell the master entity
    /// </summary>
    public Entity MasterEntity
    {
        get
        {
            return _masterEntity;
        }
        set
        {
            _masterEntity = value;
            OnMasterEntityChanged.Invoke(value);
        }
    }
    public Entity _masterEntity;

    /// <summary>
    /// If minios are around this will describe in which swarm position this entity will stay in case in _minionSwarmPos has changed
    /// </summary>
    public SwarmPosition MinionSwarmPos
    {
        get
        {
            return _minionSwarmPos;
        }
        set
        {
            _minionSwarmPos = value;
            OnSwarmPositionChanged.Invoke(value);
        }
    }
    private SwarmPosition _minionSwarmPos;

    /// <summary>
    /// Bool indicating if minion of this unit should go home
    /// </summary>
    public bool MinionGoHome
    {
        get
        {
            return _minionGoHome;
        }
        set
        {
            _minionGoHome = value;
            OnMinionGoHomeChanged.Invoke(value);
        }
    }
    private bool _minionGoHome;

    /// <summary>
    /// Minion transform that defines the spot where they search to return to
    /// </summary>
    public Transform MinionReturnTrans;

    /// <summary>
    /// Amount of minions which have this entity as master
    /// </summary>
    public int ControlledMinionsAmount
    {
        get
        {
            return _controlledMinionsAmount;
        }
        set
        {
            _controlledMinionsAmount = value;
            OnControlledMinionsAmountChanged.Invoke(value);
        }
    }
    public int _controlledMinionsAmount;

    /// <summary>
    /// Amount of minions which are in this entity hangar
    /// </summary>
    public int MinionsInHangar
    {
        get
        {
            return _minionsInHangar;
        }
        set
        {
            _minionsInHangar = value;
            OnMinionsInHangarChanged.Invoke(value);
        }
    }
    public int _minionsInHangar;

    /// <summary>
    /// The actual movement target of the entity
    /// </summary>
    public GameObject MoveTarget { get; set; }

    /// <summary>
    /// The move target we currently move to - most likely the entity to conquer
    /// </summary>
    public GameObject CurrentMoveTarget
    {
        get
        {
            return _currentMoveTarget;
        }
        set
        {
            // The comparison uses Unity object equality, so a destroyed GameObject compares equal
            // to null.
            if (_currentMoveTarget != value)
            {
                _currentMoveTarget = value;
            }
        }
    }
    public GameObject _currentMoveTarget;

    /// <summary>
    /// The current aggro attack target of an Entity, can be null in case no target is
    /// confindered critical and the entity should attack on its own or not at all
    /// </summary>
    public Entity CurrentAggroTarget
    {
        get
        {
            return _currentAggroTarget;
        }
        set
        {
            // Setting the same target again sends no sync and raises no event.
            if (_currentAggroTarget != value)
            {
                // Sync and the change event fire only on a real change, but the field is assigned
                // in both cases.
                OwnEntity.SyncAggroTarget(value);
                OnAggroTargetChanged.Invoke(OwnEntity, value);
            }
            _currentAggroTarget = value;
        }
    }
    public Entity _currentAggroTarget;

    /// <summary>
    /// Reference to the own entity, mostly used to not call GetComponent so often
    /// </summary>
    public Entity OwnEntity { get; private set; }


    /// <summary>
    /// Indicates if this unit is permitted to be dropped (e.g. false for base entities)
    /// </summary>
    public bool CanBeDropped { get; set; }

    /// <summary>
    /// Indicates if entity is currently in a destroyed state
    /// </summary>
    public bool IsDestroyed { get; set; }

    /// <summary>
    /// Gets or sets the player slot the entity currently belongs to.
    /// </summary>
    public PlayerSlot PlayerSlotBelongingTo { get; set; }

    /// <summary>
    /// Action state getter and setter
    /// Just updates the internal state and informs about the following
    /// state change 
    /// </summary>
    public EntityActionState CurrentActionState
    {
        get
        {
            return _currentActionState;
        }
        set
        {
            // Without an animator only Moving counts, so entering or leaving Moving fires the move
            // events.
            if (IsAnimated == false)
            {
                // This check keeps repeated Moving assignments from firing OnStartMoving more than
                // once.
                if (_currentActionState != EntityActionState.Moving && value == EntityActionState.Moving)
                {
                    OnStartMoving();
                }

                if (_currentActionState == EntityActionState.Moving && value != EntityActionState.Moving)
                {
                    OnStopMoving();
                }
            }
            else
            {
                // With an animator the separate StartMoving and StopMoving states drive the
                // events, and plain Moving fires neither.
                if (_currentActionState != EntityActionState.StartMoving && value == EntityActionState.StartMoving)
                {
                    OnStartMoving();
                }

                if (_currentActionState != EntityActionState.StopMoving && value == EntityActionState.StopMoving)
                {
                    OnStopMoving();
                }
            }
            
            // OnStartAttacking and OnStopAttacking pass this entity itself, and fire only when the
            // Attacking state is entered or left.
            if (_currentActionState != EntityActionState.Attacking && value == EntityActionState.Attacking)
            {
                OnStartAttacking(OwnEntity);
            }
            else if (_currentActionState == EntityActionState.Attacking && value != EntityActionState.Attacking)
            {
                OnStopAttacking(OwnEntity);
            }
			// The field is assigned before OnCurrentActionStateChanged, so listeners read the new
			// state; it fires on every assignment, even one with an unchanged value.
			_currentActionState = value;
            OnCurrentActionStateChanged(value);
        }
    }
    /// <summary>
    /// The current action state
    /// </summary>
    public EntityActionState _currentActionState;

    /// <summary>
    /// Indicates whether this entity controlls an animator and needs more detailed care
    /// with the action states, otherwise some not viable states get filtered out
    /// </summary>
    public bool IsAnimated;

    /// <summary>
    /// The current animator state, should be synced with the actual animator
    /// </summary>
    public AnimatorState AnimatorState;

    /// <summary>
    /// The current deploy time, should be synced with deploy time of the EnityConfig
    /// </summary>
    public FP CurrentDeployTime
    {
        get
        {
            return _currentDeployTime;
        }
        set
        {
            _currentDeployTime = value;
            OnDeployTimeChanged(value);
        }
    }
    private FP _currentDeployTime;

    /// <summary>
    /// Reference to the last facion to deal damage to this unit or building
    /// </summary>
    public PlayerSlot LastPlayerDealingDamage;

    /// <summary>
    /// Indicates if this entity can be conquered
    /// </summary>
    public bool IsConquerable;

    /// <summary>
    /// Can be true if the Entity is not really Synced with the server, i.e. in Editor or Single Player Mode
    /// </summary>
    public bool ReadyToBeDestroy = true;

    /// <summary>
    /// True if entity is not 
    /// </summary>
    public bool IsGhost
    {
        get
        {
            return _isGhost;
        }
        set
        {
            _isGhost = value;
        }
    }
    /// <summary>
    /// Every entity starts as a ghost until something clears this flag, and this decides which
    /// removal event FireOnRemove raises.
    /// </summary>
    private bool _isGhost = true;

    /// <summary>
    ///  Current conquer status -1 for neutral 1 for fully conquered by player in question
    /// </summary>
    public float ConquerStatus { get; private set; }

    /// <summary>
    /// Gets or sets the current conquer owner.
    /// </summary>
    /// <value>The current conquer owner.</value>
    public OwnerType CurrentConquerOwner
    {
        get
        {
            return _currentConquerOwner;
        }
        set
        {
            // The owner event fires only on an actual change of owner.
            if (value != _currentConquerOwner)
            {
                _currentConquerOwner = value;
                OnCurrentConquerOwnerChanged.Invoke(_currentConquerOwner);
            }
        }
    }
    /// <summary>
    /// Starts at the default value of OwnerType until something assigns an owner.
    /// </summary>
    private OwnerType _currentConquerOwner;

    /// <summary>
    /// Id of the entity, or the sub entity
    /// </summary>
    public EntityConfig EntityConfig { get; set; }

    /// <summary>
    /// The current max health
    /// </summary>
    public int MaxHealth
    {
        get
        {
            // Max health lives only in the stat mod system; it is the permanent base set up in
            // SetupStatModSystem plus any active mods, cast down to int.
            return (int)StatModSystem.GetStatValue(StatModDefinition.StandardStatNames.MaxHealth);
        }
    }

    public int CPCost
    {
        get
        {
            // The CPCost stat holds only a change on top of the config cost; with a cost of 3 and
            // a stat of -1 the result is 2.
            return EntityConfig.CPCost + (int)StatModSystem.GetStatValue(StatModDefinition.StandardStatNames.CPCost);
        }
    }

    /// <summary>
    /// Indicates whether an entity should be stunned
    /// </summary>
    /// <value><c>true</c> if is stunned; otherwise, <c>false</c>.</value>
    public bool IsStunned
    {
        get
        {
            // Stun is held as a stat value, and any nonzero sum counts as stunned.
            return StatModSystem.GetStatValue(StatModDefinition.StandardStatNames.Stun) != 0;
        }
    }

    /// <summary>
    /// The current health
    /// </summary>
    public FP CurrentHealth
    {
        get
        {
            return _currentHealth;
        }
        set
        {
            _currentHealth = value;
        }
    }
    /// <summary>
    /// Starts at one until Setup assigns the config's max health.
    /// </summary>
    private FP _currentHealth = FP.One;

    /// <summary>
    /// Can be true if the units orientation depends only on the Player-Faction,
    /// meaning no matter what unit, if it is the enemy it will be happy and turn to enemy
    /// </summary>
    public bool RotateForEnemy = true;

    public float MoveSpeed
    {
        get
        {
            return StatModSystem.GetStatValue(StatModDefinition.StandardStatNames.MoveSpeed);
        }
    }

    /// <summary>
    /// Indicates whether the current health is equal to the max health
    /// </summary>
    /// <value><c>true</c> if this instance has max health; otherwise, <c>false</c>.</value>
    public bool HasMaxHealth
    {
        get
        {
            // Compares the fixed-point health with the integer max, so 99.5 against 100 still
            // counts as not full.
            return CurrentHealth >= MaxHealth;
        }
    }

    /// <summary>
    /// Indicates whether the unit can attack.
    /// </summary>
    /// <value><c>true</c> if this instance can attack; otherwise, <c>false</c>.</value>
    public bool CanAttack
    {
        get
        {
            return _canAttack;
        }
        // The event fires before the field is set, so handlers that read CanAttack still see the
        // old value.
        set
        {
            OnCanAttacKStateChanged.Invoke(value);
            _canAttack = value;
        }
    }
    private bool _canAttack;
    #endregion

    #region public events
    /// <summary>
    /// Fired when the current health of an entity changed
    /// </summary>
    public event Action<Entity, float, float, bool> OnCurrentHealthChanged = (Entity entity, float oldValue, float newValue, bool self) => { };

    /// <summary>
    /// Fired when the position of the entity changed
    /// </summary>
    public event Action OnPositionChanged = () => { };

    /// <summary>
    /// Fired when Entity is dead and has been setup to no longer be 
    /// anything than an animating corpse
    /// </summary>
    public event Action<Entity> OnDestroyed = (Entity entity) => { };

    /// <summary>
    /// Fired when Enitiy is destroyed from outside without animations,
    /// so this is more a force kill with no team owner change
    /// </summary>
    public event Action<Entity> OnInstantDestroy = (Entity thisEntity) => { };

    /// <summary>
    /// Fired when the current health decreased, e.g. was damaged by an attack
    /// </summary>
    public event Action<Entity, float, bool> OnEntityDamaged = (Entity ownEntity, float damageVal, bool selfDamage) => { };

    /// <summary>
    /// Fired when the current action state changed
    /// </summary>
    public event Action<EntityActionState> OnCurrentActionStateChanged = (EntityActionState newState) => { };

    /// <summary>
    /// Fired when entity has been dropped
    /// </summary>
    public event Action OnEntityDropped = () => { };

    /// <summary>
    /// Event for Damage over Time ticks
    /// </summary>
    public event Action<WeaponEffect, OriginDefinition> OnDoTTicked = (WeaponEffect damage, OriginDefinition origin) => { };

    /// <summary>
    /// Call is fired as soon as the deploy process of the unit has reached 100 %
    /// </summary>
    public event Action OnDeployFinished = () => { };

    /// <summary>
    /// Event for notifying about changes of the unit local timer in seconds, for instance
    /// <para>while the deployment</para>
    /// </summary>
    public event Action<FP> OnDeployTimeChanged = (FP newTime) => { };

    /// <summary>
    /// Event for changes of a stat mod's time, identified via unit ID if stat mod is sole unit related
    /// </summary>
    public event Action<string, float> OnStatModSystemTick = (string newUnitID, float newTime) => { };

    /// <summary>
    /// Event for suicide damage
    /// </summary>
    public event Action OnSuicideDamage = () => { };

    /// <summary>
    /// Event for weapon angle change (Just for weapons, when it rotates to aim at a target etc.)
    /// </summary>
    public event Action<AttackHandler, float> OnWeaponAngleChanged = (AttackHandler handler, float angle) => { };

    /// <summary>
    /// Event for shooting.
    /// </summary>
    public event Action<AttackHandler> OnShooting = (AttackHandler attackHandler) => { };

    /// <summary>
    /// Called when the unit starts moving
    /// </summary>
    public event Action OnStartMoving = () => { };
    /// <summary>
    /// Called when the unit stops moving
    /// </summary>
    public event Action OnStopMoving = () => { };

    /// <summary>
    /// Called when the player slot is switched, this does not mean that a tank is visually switched, just the same as without the disco ball effect in paradise
    /// </summary>
    public event Action OnSwitchPlayerSide = () => { };

    /// <summary>
    /// Event when entity is removed from the scene
    /// </summary>
    public event Action<Entity> OnRemove = (Entity ownEntity) => { };

    /// <summary>
    /// Event when Own-Entity has been converted into a ghost instance
    /// </summary>
    public event Action<Entity> OnGhostRemove = (Entity thisGhostEntity) => { };

    /// <summary>
    /// Event when animator time for shoot event hits, needed for multiple handler animators with different shootin times per handler
    /// </summary>
    public event Action<int> OnAnimatorShoot = (int handlerIndex) => { };

    /// <summary>
    /// Invoked when the conquer status changes
    /// </summary>
    public event Action<float> OnConquerStatusChanged = (float newConquerStatus) => { };

    /// <summary>
    /// Invoked when the conquer owner changes.
    /// </summary>
    public event Action<OwnerType> OnCurrentConquerOwnerChanged = (OwnerType newOwner) => { };

    /// <summary>
    /// Invoked when another entity starts attacks this entity
    /// </summary>
    public event Action<Entity> OnStartAttacking = (Entity ownEntity) => { };

    /// <summary>
    /// Almost like OnStartAttacking but without the attacker parameter when only an event on attack start without the need of the attacker itself is neded
    /// </summary>
    public event Action OnStartAttackingSpecific = () => { };

    /// <summary>
    /// Invoked whenever another entity stops attacking this entity
    /// </summary>
    public event Action<Entity> OnStopAttacking = (Entity ownEntity) => { };

    /// <summary>
    /// Almost like OnStopAttacking but without the attacker parameter when only an event on attack stop without the need of the attacker itself is neded
    /// </summary>
    public event Action OnStopAttackingSpecific = () => { };

    /// <summary>
    /// Invoked whenever the entity has changed its aggro target
    /// </summary>
    public event Action<Entity, Entity> OnAggroTargetChanged = (Entity ownEntity, Entity newTarget) => { };

    /// <summary>
    /// Invoked whenever the amount of spawned minions changed
    /// </summary>
    public event Action<int> OnControlledMinionsAmountChanged = (int newAmount) => { };

    /// <summary>
    /// Invoked whenever the master entity of a minion has changed
    /// </summary>
    public event Action<Entity> OnMasterEntityChanged = (Entity newMaster) => { };

    /// <summary>
    /// Invoked whenever a minion changes it's swarm position
    /// </summary>
    public event Action<SwarmPosition> OnSwarmPositionChanged = (SwarmPosition newPos) => { };

    /// <summary>
    /// Invoked whenever the value of minion go home changed
    /// </summary>
    public event Action<bool> OnMinionGoHomeChanged = (bool newState) => { };

    /// <summary>
    /// Invoked whenever the amount of minions in hangar changed
    /// </summary>
    public event Action<int> OnMinionsInHangarChanged = (int newAmount) => { };

    /// <summary>
    /// Should be invoked whenever a minion exits the hangar of its master
    /// </summary>
    public event Action OnMinionExit = () => { };

    /// <summary>
    /// Invoked whenever the entity has started spawning a new entity
    /// </summary>
    public event Action OnSpawningUnit = () => { };

    /// <summary>
    /// Invoked whenever the entity has opened its hangar
    /// </summary>
    public event Action OnOpenHangar = () => { };

    /// <summary>
    /// Invoked whenever the entity has closed its hangar
    /// </summary>
    public event Action OnCloseHangar = () => { };

    /// <summary>
    /// Invoked whenever the entity is beeing revived
    /// </summary>
    public event Action OnRevive = () => { };

    /// <summary>
    /// Invoked when a specific drop call should be made, this is a hook to, for instance, start an animation.
    /// </summary>
    public event Action OnSpecificDropCall = () => { };

    /// <summary>
    /// Invoked whenever a unit is stunned
    /// </summary>
    public event Action OnUnitStunned = () => { };

    /// <summary>
    /// Invoked whenever a stun ended
    /// </summary>
    public event Action OnStunFinished = () => { };

    /// <summary>
    /// Invoked whenever the can attack flag changed
    /// </summary>
    public event Action<bool> OnCanAttacKStateChanged = (bool newState) => { };

    /// <summary>
    /// Invoked whenever a spell deals damage to this entity, contains the damage dealt
    /// </summary>
    public event Action<int> OnSpellDamageDealtTo = (int damageDealt) => { };

    /// <summary>
    /// Generic event that can be fired for several purposes, for instance anomination effects
    /// </summary>
    public event Action<string, object> OnGenericEvent = (string eventId, object value) => { };
    #endregion

    /// <summary>
    /// GameObject which holds all game objects which are 
    /// enabled for the entity of player slot 1 and sure not 
    /// for entitys of player slot 2 or vice versa
    /// </summary>
    public List<Entity> PlayerSideDependentEntities;
    /// <summary>
    /// List of elements which will be shown for only one map side 
    /// </summary>
    public List<StringToGameObjectMapping> MatchSideDependentElements;

    /// <summary>
    /// Short cut for the healthbar canvas to easily deactivate it for infiltrated units
    /// </summary>
    public bool HPBarFollowsBody;
    public Vector2 HPBarOffset;
    public float extraEnemyHPHeight;
    /// <summary>
    /// The entity this entity wants to conquer
    /// </summary>
    public Entity EntityToConquer;

    /// <summary>
    /// The stat mode system handling most of the unit state stats like
    /// max health, attack speed and damage values
    /// </summary>
    protected StatModSystem StatModSystem;

    /// <summary>
    /// Indicates whether this unit is allowed to block enemy movement
    /// </summary>
    public bool steadfast;

    /// <summary>
    /// The indication that this unit is a shield of a tank, will modify behaviour of behaviours of the tanks (e.g. PlayerDecketTransitionBehaviour, StickyDewdropBehaviour)
    /// </summary>
    public bool IsShield;

    /// <summary>
    /// Indicates whether this entity is waiting on a special call to drop
    /// <para>Used for entities with specific drop animations at the end</para>
    /// </summary>
    public bool WaitForSpecificDropCall;

    /// <summary>
    /// Indicates whether this entity's attack animation is controlled by an animation handler, such as in the
    /// case of units that change attack animation depending on their weapon, e.g. Runner Evo 2, Smartbomber Evo 3
    /// <para>If this is set to 'true', the unit will show no weapons</para>
    /// </summary>
    public bool AttackAnimationControlledByHandler;

    /// <summary>
    /// Just a tiering list for living other information chunks
    /// </summary>
    public SerializableDataCollection GenericData;

    /// <summary>
    /// Internal reference for the indirect movement control of physics bodys
    /// </summary>
    public Rigidbody2D Rigidbody2D;

    /// <summary>
    /// Entries for the generic data stuff of an entity model
    /// </summary>
    public enum GenericDataEntries
    {
        UseBuildingSpawn,
        UseAlternativeSpawn
    }

    /// <summary>
    /// Indicates if this entity needs to be destroyed upon side change
    /// </summary>
    public bool DestroyOnSwitchPlayer;

    private void Update()
    {
        if (StatModSystem != null)
        {
            StatModSystem.Update();
        }
    }

    /// <summary>
    /// Must run before anything reads the stat mod system, because MaxHealth, MoveSpeed and
    /// IsStunned all dereference it.
    /// </summary>
    public virtual void Setup(EntityConfig config, GameObject moveTarget)
    {
        EntityConfig = config;
        MoveTarget = moveTarget;
        IsAnimated = false;
        // Health is set directly, so no health change is synced or raised during setup.
        _currentHealth = config.MaxHealth;
        // The Entity is looked up on RootObject; OwnEntity is null until Setup has run.
        OwnEntity = RootObject.gameObject.GetComponent<Entity>();
        SetupStatModSystem();
        // Air units set IgnoreVisBlocker on every attack handler.
        if(EntityConfig.UnitType == UnitType.Air)
        {
            // when i empty tank drops, it should not be handled by visibility blockers of environment
            foreach(var attackhandler in AttackHandlers)
            {
                attackhandler.IgnoreVisBlocker = true;
            }
        }

        Rigidbody2D = OwnEntity.GetComponent<Rigidbody2D>();
        if (Rigidbody2D != null) // fix drag so movement speed does not depend too much on mass. Give Starters a slowish start and then a bit faster move speed due to lower drag weight
        {
            // Drag is computed as 100 / mass; for example mass 5 gives drag 20 and mass 10 gives
            // drag 10. This uses the mass before it is set to the config weight below.
            Rigidbody2D.drag = 20 / (Rigidbody2D.mass / 5);
        }

        // A second Rigidbody2D lookup, this time on RootObject, where the config weight is
        // written.
        var rigidbody = RootObject.gameObject.GetComponent<Rigidbody2D>();
        if (rigidbody != null)
        {
            rigidbody.mass = config.Weight;
        }
        else
        {
            Debug.Log("could not find rigidbody to apply weight");
        }
        // Only buildings block enemy movement.
        steadfast = EntityConfig.UnitType == UnitType.Building;
        GenericData.Setup();
    }

    public void EvaluateAdditionalData(List<StringToStringMapping> additionalData)
    {
        // Only a "MapSide" entry matters; elements whose key differs from its value are hidden,
        // and with no such entry every element stays as it is.
        var mapSideDef = additionalData.Find(x => x.Key == "MapSide");
        if (mapSideDef != null)
        {
            foreach (var element in MatchSideDependentElements)
            {
                if (element.Key != mapSideDef.Value)
                {
                    element.GameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Called as soon as the deploy phase of a unit is finished
    /// <para>Should not be called directly but by a model behaviour, e.g. WeaponDeployBehaviour</para>
    /// </summary>
    public void Deploy()
    {
        // Listeners run before the deploy time is set to its final value, so while they run
        // CurrentDeployTime still holds the previous time.
        OnDeployFinished();
        CurrentDeployTime = EntityConfig.DeployTime;
    }

    /// <summary>
    /// Creats and setups the needed stat module for mods like minion speed etc.
    /// <para>This is done for every unit</para>
    /// </summary>
    private void SetupStatModSystem()
    {
        // A new system replaces any earlier one, so calling Setup again drops every active mod.
        StatModSystem = new StatModSystem();
        StatModSystem.OnStatModTicked += HandleStatModTicked;
        StatModSystem.OnStatModExpired += HandleStatModExpired;

        // Max health, attack speed and move speed are permanent additive bases, so later mods add
        // to or stack on these values.
        var maxHealthDef = StatModDefinition.GetPermamentModWithName(StatModDefinition.StandardStatNames.MaxHealth,
            EntityConfig.MaxHealth, StatModInfluenceType.Additional);
        StatModSystem.AddStatMod(maxHealthDef, OriginDefinition.GetStandardUndefinedOrigin());

        var attackSpeedDef = StatModDefinition.GetPermamentModWithName(StatModDefinition.StandardStatNames.AttackSpeed,
            1, StatModInfluenceType.Additional);
        StatModSystem.AddStatMod(attackSpeedDef, OriginDefinition.GetStandardUndefinedOrigin());

        var moveSpeedDef = StatModDefinition.GetPermamentModWithName(StatModDefinition.StandardStatNames.MoveSpeed,
            EntityConfig.MoveSpeed.AsFloat(), StatModInfluenceType.Additional);
        StatModSystem.AddStatMod(moveSpeedDef, OriginDefinition.GetStandardUndefinedOrigin());
    }

    /// <summary>
    /// Set up the materials by the given target player slot
    /// </summary>
    /// <param name="targetSlot">Target slot</param>
    public void SetupMaterialForTargetSlot(MaterialTarget targetSlot)
    {
        foreach (var rendererDef in MaterialsPerRenderer)
        {
            var targetRenderer = rendererDef.TargetRenderer;
            // Find returns null when no entry matches the slot; such renderers are skipped.
            var materialsDef = rendererDef.MaterialsPerPlayer.Find(x => x.PlayerId == targetSlot);
            var materialsForRenderer = materialsDef != null ? materialsDef.Materials : null;
            if (materialsForRenderer == null)
            {
                continue;
            }

            // An empty list leaves the renderer's current materials as they are.
            if (materialsForRenderer.Count == 0)
            {

            }
            else if (materialsForRenderer.Count == 1)
            {
                // A single material is set through .material, and several through .materials as an
                // array.
                targetRenderer.material = materialsForRenderer[0];
            }
            else
            {
                targetRenderer.materials = materialsForRenderer.ToArray();
            }
        }
    }

    /// <summary>
    /// Setup our materials by our current team
    /// </summary>
    public void SetupMaterialForCurrentPlayerSlot()
    {
        // Neutral by default
        MaterialTarget targetPlayerSlot = MaterialTarget.Neutral;

        // It not neutral it needs to match our slots
        if (PlayerSlotBelongingTo != PlayerSlot.Neutral)
        {
            PlayerSlot targetSlot = PlayerSlotBelongingTo;
            // Adjust for player slot on Multiplayer
            if (GameManager.Instance != null && GameManager.IsMultiplayer & GameManager.Instance.PlayerFaction == PlayerSlot.Player2)
            {
                targetSlot = Player.GetEnemySlotForSlot(targetSlot);
            }
            // The cast relies on PlayerSlot and MaterialTarget sharing their numeric values.
            targetPlayerSlot = (MaterialTarget)targetSlot;
        }

        SetupMaterialForTargetSlot(targetPlayerSlot);
    }

    /// <summary>
    /// Activates the Instant Destroy-Behaviour and thereby leaving behind the destroyed unit
    /// </summary>
    public void Kill()
    {
        // Guards against a second kill, so OnDestroyed fires at most once until Revive clears the
        // flag.
        if (IsDestroyed)
        {
            return;
        }
        IsDestroyed = true;
        OnDestroyed(OwnEntity);
        // Colliders are turned off before any removal so the corpse can no longer be hit.
        SetColliderActivation(false);
        // When this is false the corpse stays in the scene and only the destroyed state is set.
        if (ReadyToBeDestroy)
        {
            Remove();
        }
    }

    public void SwitchPlayer(PlayerSlot newPlayerSlot)
    {
        SyncedSwitchPlayer(newPlayerSlot);
    }

    /// <summary>
    /// Sets the player slot the unit is belonging to afterwards, should be called on every client if HandlePlayerSwitchRequest is send
    /// </summary>
    /// <param name="newOwnerSlot">New slot</param>
    public void SyncedSwitchPlayer(PlayerSlot newOwnerSlot)
    {
        // Must run on every client so the owner and materials stay the same across the match.
        PlayerSlotBelongingTo = newOwnerSlot;

        // Same effect as Kill except for Remove, and without the IsDestroyed guard, so OnDestroyed
        // can fire again.
        if (DestroyOnSwitchPlayer)
        {
            SetColliderActivation(false);
            IsDestroyed = true;
            OnDestroyed(OwnEntity);
        }

        if ((Level.Instance != null) && (PlayerSlotBelongingTo != PlayerSlot.Neutral))
        {
            Player owningPlayer = Level.Instance.GetPlayerForSlot(PlayerSlotBelongingTo);
            if (owningPlayer != null)
            {
                // This adds the entity to the new player; nothing here takes it away from the
                // previous owner.
                owningPlayer.AddEntity(OwnEntity);
            }
            else
            {
                Debug.LogError("Cannot find Player-Object for new Entity-Owner : " + PlayerSlotBelongingTo);
            }
        }
        SetupMaterialForCurrentPlayerSlot();
        // Resetting to Idle passes through the action state setter, so an entity that was moving
        // or attacking raises the matching stop events.
        CurrentActionState = EntityActionState.Idle;
        OnSwitchPlayerSide();
    }

    /// <summary>
    /// Checks on the stored attack handlers if an enemy is in range
    /// </summary>
    /// <returns><c>true</c>, if attackable enemy in range, <c>false</c> otherwise.</returns>
    public bool EnemyIsInRange()
    {
        bool enemyInRange = false;
        foreach (var attackHandler in AttackHandlers)
        {
            if (attackHandler.WeaponType == WeaponType.Primary)
            {
                // Only primary handlers count; an enemy in range of a secondary weapon alone does
                // not make this true.
                enemyInRange = enemyInRange || attackHandler.EnemyInRange;
            }
        }
        return enemyInRange;
    }

    public void DropEntity()
    {
        OnEntityDropped();
    }

    #region Health Handling
    /// <summary>
    /// Handles a tick of a started damage over time effect. The model will instantiate ceratein weapon effect 
    /// instances at these ticks and will propagate them
    /// </summary>
    /// <param name="statMod">Stat mod a.k.a the DoT effect</param>
    /// <param name="origin">Origin being the first instance which triggered the DoT</param>
    private void HandleStatModTicked(IStatMod statMod, OriginDefinition origin)
    {
        OnStatModSystemTick(statMod.StatName, statMod.Value);

        // A DoT tick is turned into a plain damage effect credited to the original player, so
        // listeners can apply it like a hit. The value is truncated to int, so a tick of 4.7 deals
        // 4.
        if (statMod.StatName == "DamageOverTime")
        {
            var wed = WeaponEffectDefinition.CreateSimpleDamageDefFromValue((int)statMod.Value, origin.OriginWeaponEffectDef.IsSpellEffect);
            var effect = new WeaponEffect();
            effect.SlotDealingEffect = origin.OriginPlayer.Slot;
            effect.WeaponEffectDefinition = wed;

            OnDoTTicked(effect, origin);
        }
    }

    /// <summary>
    /// Handles the stat mode expires, used in instances were this model changes based on some states coming from the stat mod system
    /// </summary>
    /// <param name="statName">Stat name the just expired stat mod had</param>
    private void HandleStatModExpired(string statName)
    {
        // Only a stun expiring raises an event here; other mods expire silently.
        if (statName == StatModDefinition.StandardStatNames.Stun)
        {
            OnStunFinished();
        }
    }

    /// <summary>
    /// Adds a stat mod to the stat mod system
    /// </summary>
    /// <param name="statModDef">New mod that wants to be added</param>
    /// <param name="origin">Origin definition of the mod</param>
    public void AddStatMod(StatModDefinition statModDef, OriginDefinition origin)
    {
        StatModSystem.AddStatMod(statModDef, origin);

        // Unlike the weapon path, this adds the stun without overriding, so stuns added this way
        // can stack.
        if (statModDef.StatName == StatModDefinition.StandardStatNames.Stun)
        {
            OnUnitStunned();
        }
    }

    /// <summary>
    /// Removes a stat mod from the stat mod system
    /// </summary>
    /// <param name="statModDef">Stat mod definition that should be removed</param>
    public void RemoveStatMod(StatModDefinition statModDef)
    {
        StatModSystem.RemoveStatMod(statModDef);
    }

    /// <summary>
    /// Indicates if the unit has a certain stat mod
    /// </summary>
    /// <param name="statName">Targeted stat mod name</param>
    /// <returns>True or false for member or not</returns>
    public bool HasStatMod(string statName)
    {
        return StatModSystem.HasStat(statName);
    }

    /// <summary>
    /// Reduces the health of the entity to zero, leads to "self damage"
    /// </summary>
    public void ReduceHealthToZero()
    {
        // Counts as self damage, and applies only on the authoritative client.
        AdjustHealth(-CurrentHealth.AsFloat(), true);
    }

    /// <summary>
    /// Adjusts the current health of an entity, makes sure current health can't be
    /// higher than max health
    /// </summary>
    /// <param name="value">Float value to adjust the current health</param>
    public void AdjustHealth(float value, bool selfDamage = false)
    {
        // Only the master client, or a single player game, decides health; other clients change
        // health only when the synced SendSetHealth arrives.
        if (PhotonNetwork.isMasterClient || GameManager.IsSinglePlayer)
        {
            // Heals are capped at MaxHealth before sending, but there is no lower bound here;
            // SyncSetHealth floors the result at zero on every client.
            float newValue = Mathf.Min(MaxHealth, CurrentHealth.AsFloat() + value);
            OwnEntity.SendSetHealth(newValue, selfDamage);
        }
    }

    public void SetHealth(float value, bool selfDamage = false)
    {
        if (PhotonNetwork.isMasterClient || GameManager.IsSinglePlayer)
        {
            float newValue = Mathf.Min(MaxHealth, value);
            OwnEntity.SendSetHealth(newValue, selfDamage);
        }
    }

    /// <summary>
    /// Normally used to revive, adds max health and sets IsDestroy flag to false
    /// </summary>
    public void Revive()
    {
        // Adds a full MaxHealth, which AdjustHealth then caps at max, so the entity comes back at
        // full health.
        AdjustHealth(MaxHealth);
        // The flag is cleared locally at once, while the health only arrives through the sync.
        IsDestroyed = false;
        SetColliderActivation(true);
        OnRevive();
    }
    public void SyncSetHealth(float value, bool selfDamage)
    {
        float oldValue = CurrentHealth.AsFloat();
        // Health is floored at 0 here, but changeVal is taken from the raw value, so an overkill
        // of 30 on 20 health reports 30 damage while health only drops by 20.
        float newValue = Mathf.Max(0, value);
        // A negative change drives OnEntityDamaged below; a heal or an unchanged value raises only
        // OnCurrentHealthChanged.
        float changeVal = value - CurrentHealth.AsFloat();
        CurrentHealth = newValue;
        OnCurrentHealthChanged(OwnEntity, oldValue, newValue, selfDamage);

        // negative change val means damage, so we fire next event
        if (changeVal < 0)
        {
            OnEntityDamaged(OwnEntity, -changeVal, selfDamage);
        }
    }

    public void AdjustConquerStatus(float valChange)
    {
        // Adds to the locally held ConquerStatus, which is only updated once the sync comes back,
        // so two changes before the sync arrives both start from the same value.
        SetConquerStatus(ConquerStatus + valChange);
    }

    /// <summary>
    /// Sets the conquer status by clamping to -1-1, only works in multiplayer if called by master client
    /// </summary>
    /// <param name="newValue">New value</param>
    public void SetConquerStatus(float newValue)
    {
        // Same authority rule as health, so conquer progress is computed in one place and then
        // synced to all clients.
        if ((GameManager.IsMultiplayer && PhotonNetwork.isMasterClient) || GameManager.IsSinglePlayer)
        {
            // Keeps the status in -1..1; with 0.8 and a change of +0.5 the synced value is 1, not
            // 1.3.
            float constrainedValueChange = Mathf.Clamp(newValue, -1f, 1f);
            OwnEntity.SyncSetConquerStatus(constrainedValueChange);
        }
    }

    /// <summary>
    /// Actual sync logic for conquer change setter
    /// </summary>
    /// <param name="newValue">New conquer status target</param>
    public void SyncedSetConquerStatus(float newValue)
    {
        ConquerStatus = newValue;
        OnConquerStatusChanged(ConquerStatus);
    }

    /// <summary>
    /// Applies a weapon effect to a target, weapon effects can be damage, heal, etc.
    /// </summary>
    /// <param name="weaponEffect"></param>
    public void ApplyWeaponEffect(WeaponEffect weaponEffect, Entity sourceEntity)
    {
        var weaponEffectDefinition = weaponEffect.WeaponEffectDefinition;
        var effectValue = weaponEffectDefinition.EffectValue;

        // Building values apply only when both are true: the effect is a spell and the target's
        // EntityType is Base.
        var shouldUsebuildingValues = weaponEffectDefinition.IsSpellEffect && EntityConfig.EntityType == EntityType.Base;

        // handle building spell values
        if (shouldUsebuildingValues) // only for spell effects
        {
            effectValue = weaponEffectDefinition.BaseBuildingEffectValue;
        }

        // handle only mod defs 
        if (weaponEffect.WeaponEffectDefinition.OnlyUseStatModEffectDamage)
        {
            effectValue = 0;
        }

        if (weaponEffectDefinition.IsSpellEffect)
        {
            // Reported spell damage is capped at the remaining health, so 50 spell damage on a
            // unit with 20 health reports 20.
            var damage = Math.Min(effectValue, CurrentHealth.AsFloat());
            OnSpellDamageDealtTo((int)damage);
        }

        // Every type other than Damage is applied with a positive sign, so those effect values add
        // health.
        if (weaponEffectDefinition.WeaponEffectType == WeaponEffectType.Damage)
        {
            OwnEntity.SendPlayerDealingDamage(weaponEffect.SlotDealingEffect);
            AdjustHealth(-effectValue);
        }
        else
        {
            AdjustHealth(effectValue);
        }

        // On the master client the health change has already been sent; IsDestroyed is read before
        // any stat mod is added, so a target already flagged destroyed gets no new stat mods.
        if (IsDestroyed)
            return;

        string id = weaponEffectDefinition.StatMod.StatName;

        // handle stat mod application, if any
        if (id != String.Empty && id != null)
        {
            // The player is looked up from the dealing slot so the stat mod origin records who
            // applied it; Level.Instance must exist here.
            var playerObj = Level.Instance.GetPlayerForSlot(weaponEffect.SlotDealingEffect);
            var origin = OriginDefinition.GetStandardWeaponEffectOrigin(weaponEffect.WeaponEffectDefinition, sourceEntity, playerObj);
            var statModDef = weaponEffectDefinition.StatMod;

            if (shouldUsebuildingValues)  // replace with building values for values independent to stored unit configuration
            {
                // The building value replaces the stored mod's value, and the level comes from the
                // source entity's config, so sourceEntity must not be null on this path.
                statModDef = StatModData.GetStatModDefForId(statModDef.UniqueId, weaponEffectDefinition.BaseBuildingEffectValue, sourceEntity.Model.EntityConfig.Level);
            }

            // Special handling for DoT and Stun to prevent endless stun and DoT stacking, we just want to override and re-start time
            if (id == StatModDefinition.StandardStatNames.DamageOverTime || id == StatModDefinition.StandardStatNames.Stun)
            {
                // DoT and Stun replace an existing mod of the same kind and restart its lifetime
                // instead of stacking, so repeated hits extend the effect rather than multiplying
                // it.
                StatModSystem.OverrideStatMod(statModDef, origin, StatModOverrideType.ResetLifeTime);

                // Fire stun information event
                switch (id)
                {
                    case StatModDefinition.StandardStatNames.Stun:
                        OnUnitStunned();
                        break;
                }
            }
            else
            {
                // This branch adds statModDef, which holds the building values when they apply.
                StatModSystem.AddStatMod(statModDef, origin);
            }
        }
    }
    #endregion

    public void SetColliderActivation(bool activation)
    {
        Collider2D[] allColliders = OwnEntity.gameObject.GetComponents<Collider2D>();
        foreach (var collider in allColliders)
        {
            collider.enabled = activation;
        }
    }

    public bool EntityIsSelf(Entity entity)
    {
        return entity == OwnEntity;
    }

    public void Destroy()
    {
        OnInstantDestroy(OwnEntity);
        // Inside this class, Destroy with a GameObject argument resolves to Unity's
        // Object.Destroy, not this method.
        Destroy(OwnEntity.gameObject);
    }

    public void Remove()
    {
        // Ghost or not, this always raises OnRemove, unlike FireOnRemove.
        if (IsGhost)
        {
            Debug.Log("Removing Ghost");
        }
        OnRemove(OwnEntity);
        Destroy(OwnEntity.gameObject);
    }

    #region Fired on events logic
    /// <summary>
    /// Fires the on shooting event, called by attack handler in LateUpdate method and synced with animation 
    /// in case the entity has the attack animation sync behaviour
    /// </summary>
    /// <param name="myAttackHandler">Attackhandler that just shot</param>
    public void FireOnShooting(AttackHandler myAttackHandler)
    {
        OnShooting(myAttackHandler);
    }

    public void FireOnSuicideDamage()
    {
        OnSuicideDamage();
    }

    public void FireOnWeaponAimChanged(AttackHandler attackHandler, float newAngle)
    {
        OnWeaponAngleChanged(attackHandler, newAngle);
    }

    public void FireAnimatorShootEvent(int index)
    {
        OnAnimatorShoot(index);
    }

    public void FireOnMinionExit()
    {
        OnMinionExit();
    }

    public void FireOnSpawnUnit()
    {
        OnSpawningUnit();
    }

    public void FireOnOpenHangar()
    {
        OnOpenHangar();
    }

    public void FireOnCloseHangar()
    {
        OnCloseHangar();
    }

    public void FireOnSpecificDropCall()
    {
        OnSpecificDropCall();
    }

    public void FireOnStartAttackingSpecific()
    {
        OnStartAttackingSpecific();
    }

    public void FireOnStopAttackingSpecific()
    {
        OnStopAttackingSpecific();
    }
    
    public void FireGenericEvent(string eventId, object value = null)
    {
        OnGenericEvent(eventId, value);
    }

    /// <summary>
    /// Clears the listed events so subscribers are not kept alive by a destroyed model; events not
    /// listed here stay subscribed.
    /// </summary>
    private void OnDestroy()
    {
        OnCurrentHealthChanged = null;
        OnPositionChanged = null;
        OnDestroyed = null;
        OnInstantDestroy = null;
        OnEntityDamaged = null;
        OnCurrentActionStateChanged = null;
        OnEntityDropped = null;
        OnDoTTicked = null;
        OnDeployFinished = null;
        OnDeployTimeChanged = null;
        OnStatModSystemTick = null;
        OnSuicideDamage = null;
        OnShooting = null;
        OnStartMoving = null;
        OnStopMoving = null;
        OnSwitchPlayerSide = null;
        OnRemove = null;
    }

    /// <summary>
    /// Fires the appropiate remove event - ghost or normal remove,
    /// depending on whether the potential ghost entity was already invalidated
    /// or resolved into the instantiated entity object
    /// </summary>
    public void FireOnRemove()
    {
        // Ghosts raise only OnGhostRemove, and resolved entities raise only OnRemove.
        if (IsGhost)
        {
            OnGhostRemove(OwnEntity);
        }
        else
        {
            OnRemove(OwnEntity);
        }
    }
    #endregion

}

/// <summary>
/// Entry of an audio source mapping which can be found in an entity model almost
/// every behaviour need the mapping to be able to play the needed audio source.
/// This is needed because the audio source can stay on different game objects
/// due to usage of multiple animation controls
/// </summary>
[Serializable]
public class AudioSourceMapping
{
    /// <summary>
    /// The identifier.
    /// </summary>
    public SoundId Id;
    
    /// <summary>
    /// The audio source.
    /// </summary>
    public AudioSource AudioSource;
}
