/*
 * Drives one weapon of an entity. A trigger collider sized to the weapon's range gathers valid
 * entities into EntitiesInRange, and UpdateEnemiesInRangeList filters and sorts them into
 * EnemiesInRange, whose element 0 is the current target. Setup must run first; after that an
 * outside caller invokes UpdateAttack each tick, which advances a stopwatch timed by the attack
 * speed stat, checks turret alignment and fires. A shot takes one path: self-destruction, minion
 * exit, projectiles (single, simultaneous, burst coroutine or a persistent laser) or direct
 * damage. In multiplayer only the master client gathers targets from colliders, and target changes
 * go through the owning entity to be synced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Warzone.Helper;
using Warzone.System;
using Stopwatch = Warzone.System.Stopwatch;

public class AttackHandler : MonoBehaviour
{
    #region Inspector attributes
    public string AttackId;
    public Collider2D RangeCollider;
    public CircleCollider2D MinRangeCollider;
    public WeaponType WeaponType;
    public GameObject[] AttackPrefabs;

    public Transform[] AttackSpawnPositions;

    public int WeaponIndex;
    public bool MinionControlled;
    public float AnimationLengthOverride;
    public bool ControlAttackAnimation;

    // if this is true, the attack damage will only occur if the OnShoot
    // -event is received via an animation event instead of directly when
    // the enemy is in range.
    public bool WaitWithAttackForAnimationEvent;
    public bool IgnoreVisBlocker;
    #endregion Inspector attributes
    #region events
    /// <summary>
    /// Each event starts with an empty delegate, so it can be invoked without a null check.
    /// </summary>
    public event Action<Entity> OnAttacking = delegate { };
    public event Action<int> OnProjectileFired = delegate { };
    public event Action<Entity> OnTargetChanged = delegate { };
    #endregion events
    #region private variables
    private bool _attackingAllowed;
    /// <summary>
    /// The target seen on the previous read of CurrentAttackTarget; a mismatch with
    /// EnemiesInRange[0] triggers a sync call.
    /// </summary>
    private Entity CurrentAttackTargetFromLastCheck;
    /// <summary>
    /// The local rotation captured in Setup; IsIdle compares against it.
    /// </summary>
    private Quaternion StartingRot;
    private EntityModel Model;
    private Triggerable2DColliderRelay ColliderRelay;
    private Triggerable2DColliderRelay MinRangeColliderRelay;
    private Stopwatch AttackStopwatch;
    private bool SetupFinished;
    #endregion private variables
    #region public attributes
    /// <summary>
    /// Valid targets filtered and sorted by UpdateEnemiesInRangeList; index 0 is the current
    /// target.
    /// </summary>
    public List<Entity> EnemiesInRange;
    /// <summary>
    /// Entities that passed the checks in HandleEntityEnteredRange, or the single target set by
    /// MinionSetCurrentTarget; this is the pool EnemiesInRange is built from.
    /// </summary>
    public List<Entity> EntitiesInRange;
    public bool RotateWhenEnemiesInRange = true;
    /// <summary>
    /// The largest absolute angle between transform.up and the direction to the target at which
    /// firing is allowed; TurretAlignedToTarget compares against it.
    /// </summary>
    public float AllowedAttackRadius = 1f; 
    #endregion

    #region protected variables
    /// <summary>
    /// Entities inside the optional minimum-range collider; UpdateAttack drops them from range and
    /// empties this list on every call.
    /// </summary>
    private List<Entity> EntitiesInMinRange;
    /// <summary>
    /// Index into AttackPrefabs and AttackSpawnPositions for the next projectile; reset to 0 at the
    /// start of each attack.
    /// </summary>
    private int currentProctileNumber = 0;
    /// <summary>
    /// The laser for continuous attacks; once created it is reused, and later shots only apply its
    /// damage.
    /// </summary>
    private Laser LaserProjectile;
    protected StatModSystem StatModSystem;
    #endregion

    #region accessors
    private string LOG_TAG
    {
        get
        {
            return "AttackHandler-" + AttackId;
        }
    }
    public bool EnemyInRange
    {
        get
        {
            return EnemiesInRange.Count > 0;
        }
    }

    /// <summary>
    /// Setting false stops a running burst and, with ControlAttackAnimation, ends the attack
    /// animation; setting true only stores the value.
    /// </summary>
    public bool AttackingAllowed
    {
        get
        {
            return _attackingAllowed;
        }
        set
        {
            _attackingAllowed = value;
            HandleAttackingAllowedChanged(value);
        }
    }

    /// <summary>
    /// Reading this has side effects. Whenever the first enemy differs from the one seen on the
    /// last read, the owning entity is asked to sync the new target (or null), so even a comparison
    /// in another method can trigger a sync.
    /// </summary>
    public Entity CurrentAttackTarget
    {
        get
        {
            if (EnemiesInRange != null && EnemiesInRange.Count > 0)
            {
                if (CurrentAttackTargetFromLastCheck != EnemiesInRange[0])
                {
                    SyncTarget(EnemiesInRange[0]);
                }
                CurrentAttackTargetFromLastCheck = EnemiesInRange[0];
                return EnemiesInRange[0];
            }
            else
            {
                if (CurrentAttackTargetFromLastCheck != null)
                {
                    SyncTarget(null);
                }
                CurrentAttackTargetFromLastCheck = null;
                return null;
            }
        }
    }

    public bool IsIdle
    {
        get
        {
            // Idle means nothing to shoot and the turret back at its Setup rotation.
            return EnemiesInRange.Count == 0 && transform.localRotation == StartingRot;
        }
    }
    private PlayerSlot PlayerBelongingTo
    {
        get
        {
            return Model.PlayerSlotBelongingTo;
        }
    }
    private Entity OwnerNetEntity
    {
        get
        {
            return Model.OwnEntity;
        }
    }
    private bool AttackReady
    {
        get
        {
            return AttackStopwatch.TimeIsUp;
        }
    }

    private bool IsContinuousAttack
    {
        get
        {
            // AttackType is a flag set, so continuous (laser) attacks are detected by masking and
            // can be combined with other flags.
            return (AttackConfig.AttackType & AttackType.Continuous) == AttackType.Continuous;
        }
    }

    public WeaponConfig AttackConfig { get; private set; }

    public WeaponTargetType WeaponTargetType
    {
        get
        {
            return Model.EntityConfig.WeaponTargetType;
        }
    }
    private TrueSync.FP AttackSpeed
    {
        get
        {
            // The combined AttackSpeed stat, which holds the base value added in
            // SetupStatModSystem plus any later modifiers; ResetAttackTimer uses it as the
            // stopwatch duration.
            return (TrueSync.FP)StatModSystem.GetStatValue("AttackSpeed");
        }
    }

    private TrueSync.FP AttackRange
    {
        get
        {
            return AttackConfig.AttackRange;
        }
    }

    public TrueSync.FP TurretRotationSpeed
    {
        get
        {
            return AttackConfig.TurretRotationSpeed;
        }
    }

    private WeaponEffectDefinition DamageDefinition
    {
        get
        {
            return AttackConfig.WeaponEffectDefinition;
        }
    }

    private float BurstFrequenz
    {
        get
        {
            return AttackConfig.BurstFrequenz;
        }
    }

    public Entity EntityBelongingTo
    {
        get
        {
            return Model.OwnEntity;
        }
    }
    public bool IsBurstAttack
    {
        get
        {
            // Any positive BurstFrequenz turns a multi-prefab attack into a timed burst instead of
            // simultaneous shots.
            return AttackConfig.BurstFrequenz > 0f;
        }
    }
    public bool AlignedToEnemy
    {
        get
        {
            // Needs a current target; see TurretAlignedToTarget.
            return TurretAlignedToTarget();
        }
    }
    #endregion

    #region public functions
    public void Awake()
    {
        // The range collider stays off until the model raises OnEntityDropped, so nothing is
        // targeted before the entity is placed.
        RangeCollider.enabled = false;
    }

    /// <summary>
    /// Must run once before UpdateAttack or any range event. Order matters: AttackConfig must be
    /// set before SetHitRange and the stat system, the stat system must exist before
    /// ResetAttackTimer reads AttackSpeed, and SetupFinished comes last so HandleEntityEnteredRange
    /// ignores triggers until then.
    /// </summary>
    public void Setup(WeaponConfig config, EntityModel model)
    {
        Model = model;
        ColliderRelay = RangeCollider.gameObject.GetComponent<Triggerable2DColliderRelay>();
        if (MinRangeCollider != null)
        {
            MinRangeColliderRelay = MinRangeCollider.gameObject.GetComponent<Triggerable2DColliderRelay>();
        }
        AttackConfig = config;
        EntitiesInRange = new List<Entity>();
        EnemiesInRange = new List<Entity>();
        EntitiesInMinRange = new List<Entity>();
        AttackStopwatch = new Stopwatch();
        StartingRot = transform.localRotation;
        SetupStatModSystem();
        SetHitRange(AttackRange);
        ResetAttackTimer();
        ColliderRelay.OnTrigger2DColliderEnter += HandleColliderEnteredRange;
        ColliderRelay.OnTrigger2DColliderExit += HandleColliderLeftRange;
        if (MinRangeColliderRelay != null)
        {
            MinRangeColliderRelay.OnTrigger2DColliderEnter += HandleColliderEnteredMinRange;
            MinRangeColliderRelay.OnTrigger2DColliderExit += HandleColliderLeftMinRange;
        }
        Model.OnAnimatorShoot += HandleAnimatorShoot;
        Model.OnSuicideDamage += HandleSuicideDamage;
        Model.OnSwitchPlayerSide += HandlePlayerSideSwitched;
        Model.OnEntityDropped += () => { RangeCollider.enabled = true; };
        OnTargetChanged += HandleTargetChanged;
        Model.OnUnitStunned += HandleUnitStunned;
        Model.OnRevive += HandleUnitRevived;
        SetupFinished = true;
    }

    void HandleUnitRevived()
    {
        // A revived unit rebuilds its target list from the entities still recorded in range.
        UpdateEnemiesInRangeList();
    }

    private void OnDestroy()
    {
        // A live laser is destroyed together with its owner.
        if (LaserProjectile != null)
        {
            LaserProjectile.DestroyProjectile(null, null, EntityTypes.Projectiles);
        }
        if (Model!= null && !Model.IsGhost)
        {//in einigen Tests, bsd. EntityUnlocks ist die Model==Null
            Model.OnAnimatorShoot -= HandleAnimatorShoot;
            Model.OnSuicideDamage -= HandleSuicideDamage;
            Model.OnSwitchPlayerSide -= HandlePlayerSideSwitched;
            OnTargetChanged -= HandleTargetChanged;
            Model.OnUnitStunned -= HandleUnitStunned;
            Model.OnRevive -= HandleUnitRevived;
        }
    }
    
    private void HandleTargetChanged(Entity obj)
    {
        // The laser is torn down on every target change.
        if (IsContinuousAttack && LaserProjectile != null)
        {
            LaserProjectile.DestroyProjectile(null, null, EntityTypes.Projectiles);
        }
    }
    

    private void HandleUnitStunned()
    {
        // Only resettable weapons lose progress when stunned: the attack timer restarts, any burst
        // stops and the laser is removed.
        if (!AttackConfig.Resettable)
        {
            return;
        }
        ResetAttackTimer();
        if (BurstCoroutine != null)
        {
            StopBurstAttack();
        }

        if (IsContinuousAttack && LaserProjectile != null)
        {
            LaserProjectile.DestroyProjectile(null, null, EntityTypes.Projectiles);
        }
    }

    /// <summary>
    /// Setup the statModSystem AND add the fixed attackspeed stat modifier. 
    /// </summary>
    private void SetupStatModSystem()
    {
        StatModSystem = new StatModSystem();
        StatModDefinition attackSpeedSDef = new StatModDefinition();
        // The weapon's base attack speed enters as a permanent additional modifier, so AddStatMod
        // and RemoveStatMod act on top of this value.
        attackSpeedSDef.Value = AttackConfig.AttackSpeed.AsFloat();
        attackSpeedSDef.StatName = "AttackSpeed";
        attackSpeedSDef.InfluenceType = StatModInfluenceType.Additional;
        attackSpeedSDef.Type = StatModType.Permanent;
        StatModSystem.AddStatMod(attackSpeedSDef, OriginDefinition.GetStandardUndefinedOrigin());
    }

    public void AddStatMod(StatModDefinition def)
    {
        StatModSystem.AddStatMod(def, OriginDefinition.GetStandardUndefinedOrigin());
    }

    public void RemoveStatMod(StatModDefinition def)
    {
        StatModSystem.RemoveStatMod(def);
    }
    #endregion public functions

    #region private functions

    private void HandlePlayerSideSwitched()
    {
        UpdateEnemiesInRangeList();
    }

    private void SetHitRange(TrueSync.FP range)
    {
        if (RangeCollider is CircleCollider2D)
        {
            CircleCollider2D rangeCollider = RangeCollider as CircleCollider2D;
            rangeCollider.radius = range.AsFloat();
        }
        else if (RangeCollider is PolygonCollider2D)
        {
            PolygonCollider2D rangeCollider = RangeCollider as PolygonCollider2D;
            List<Vector2> tempPoints = new List<Vector2>();
            foreach (Vector2 point in rangeCollider.points)
            {
                // Each polygon vertex keeps its direction but takes a length equal to the range,
                // e.g. (3,4) with range 2 becomes (1.2,1.6).
                Vector2 normalizedPoint = point.normalized;
                Vector2 areaPoint = normalizedPoint * range.AsFloat();
                tempPoints.Add(areaPoint);
            }
            rangeCollider.points = tempPoints.ToArray();
        }
        else
        {
            // Other collider shapes keep their editor size; only a log message is written.
            Debug.Log("AttackHandler: Unhandled RangeCollider-Type when setting hit-range. Is of type: " + RangeCollider.GetType().Name);
        }
    }

    private void HandleColliderEnteredRange(Collider2D other)
    {
        // In multiplayer only the master client tracks targets from colliders; other clients skip
        // collider-based targeting.
        if (GameManager.IsMultiplayer && !PhotonNetwork.isMasterClient)
        {
            return;
        }

        // Minion-controlled handlers take targets only from MinionSetCurrentTarget.
        if (MinionControlled)
        {
            return;
        }

        Entity enteringEntity = GetEntityFromCollider(other);
        if (enteringEntity != null)
        {
            HandleEntityEnteredRange(enteringEntity);
        }
    }

    private Entity GetEntityFromCollider(Collider2D other)
    {
        return other.GetComponent<Entity>();
    }

    private void HandleColliderLeftRange(Collider2D other)
    {
        if (GameManager.IsMultiplayer && !PhotonNetwork.isMasterClient)
        {
            return;
        }
        Entity leavingEntity = GetEntityFromCollider(other);
        if (leavingEntity != null)
        {
            HandleEntityLeftRange(leavingEntity);
        }
    }

    private void HandleEntityEnteredRange(Entity enteringEntity)
    {
        // Triggers that arrive before Setup completes are ignored.
        if (!SetupFinished)
        {
            return;
        }
        bool entityIsSelf = Model.EntityIsSelf(enteringEntity);
        bool entityAlreadyInRange = EntitiesInRange.Contains(enteringEntity);
        bool isNotSelfAndNotAlreadyInRange = !entityIsSelf && !entityAlreadyInRange;

        if (isNotSelfAndNotAlreadyInRange)
        {

            bool enteringEntityIsInDeploymentZone = enteringEntity.Model.CurrentActionState == EntityActionState.HeldByPlayer;
            bool attackingEntityIsInDeploymentZone = Model.CurrentActionState == EntityActionState.HeldByPlayer;

            // True when the entering unit's type shares at least one bit with the weapon's
            // AttackTargetTypes mask.
            bool attackingEntityCanOnlyTargetAir = (AttackConfig.AttackTargetTypes & enteringEntity.Model.EntityConfig.UnitType) != 0;
            bool attackingEntityCanTargetEnterEntity =
                WeaponConfig.GetIsAllowedFilterTarget(AttackConfig, enteringEntity);
            bool enteringEntityIsDead = enteringEntity.Model.IsDestroyed;
            // A target must match the type mask, pass the weapon's filter, be alive and not a
            // ghost, and neither it nor this entity may be held by the player.
            bool isValidTarget = attackingEntityCanOnlyTargetAir && !enteringEntityIsInDeploymentZone &&
                                 !attackingEntityIsInDeploymentZone && !enteringEntity.Model.IsGhost && attackingEntityCanTargetEnterEntity && !enteringEntityIsDead;

            if (isValidTarget)
            {
                AddEntityInRange(enteringEntity);
                // These subscriptions let a killed target leave the list and let healing weapons
                // react to health changes; HandleEntityLeftRange and HandleEntityInRangeKilled
                // remove them again.
                enteringEntity.Model.OnDestroyed += HandleEntityInRangeKilled;
                enteringEntity.Model.OnCurrentHealthChanged += HandleEntityHealthChanged;
            }
        }
    }

    void HandleEntityHealthChanged(Entity entity, float oldValue, float newValue, bool selfDamage)
    {

        // Only healing weapons react: when there is no target or the target is at full health, the
        // list is rebuilt.
        if (AttackConfig.WeaponEffectDefinition.WeaponEffectType == WeaponEffectType.HealDamage )
        {
            if (CurrentAttackTarget == null || CurrentAttackTarget.Model.HasMaxHealth)
            {
                UpdateEnemiesInRangeList();
            }
        }
    }

    private void HandleColliderEnteredMinRange(Collider2D other)
    {
        Entity enteringEntity = GetEntityFromCollider(other);
        if (enteringEntity != null)
        {
            // Duplicates are not checked here; UpdateAttack empties this list on every call.
            EntitiesInMinRange.Add(enteringEntity);
        }
    }

    private void HandleColliderLeftMinRange(Collider2D other)
    {
        HandleColliderEnteredRange(other);
    }

    private bool EntityBelongsToEnemy(Entity entity)
    {
        return entity.Model.PlayerSlotBelongingTo != PlayerBelongingTo;
    }

    private void HandleEntityLeftRange(Entity leavingEntity)
    {
        if (!SetupFinished)
        {
            return;
        }
        leavingEntity.Model.OnDestroyed -= HandleEntityInRangeKilled;
        leavingEntity.Model.OnCurrentHealthChanged -= HandleEntityHealthChanged;
        RemoveEntityInRange(leavingEntity);
    }

    public void AddEntityInRange(Entity entity)
    {
        EntitiesInRange.Add(entity);
        // Only an empty enemy list triggers a rebuild, so a closer entity that enters does not
        // replace an existing target until some other event rebuilds the list.
        if (EnemiesInRange.Count == 0)
        {
            UpdateEnemiesInRangeList();
        }
    }

    public void RemoveEntityInRange(Entity entity)
    {
        EntitiesInRange.Remove(entity);
        // Comparing against CurrentAttackTarget may itself sync the target; the list is rebuilt
        // only when the removed entity was the current target.
        if (entity == CurrentAttackTarget)
        {
            UpdateEnemiesInRangeList();
        }
    }

    private void UpdateEnemiesInRangeList()
    {
        // A destroyed owner keeps its old list.
        if (Model.IsDestroyed)
        {
            return;
        }
        Entity oldEntityTarget = CurrentAttackTarget;
        // Neutral owners attack nothing unless the weapon config allows attacking while neutral.
        if (!AttackConfig.AttackWhenNeutral && Model.PlayerSlotBelongingTo == PlayerSlot.Neutral)
        {
            EnemiesInRange.Clear();
        }
        else
        {
            List<Entity> potentialTargets = WeaponConfig.GetWeaponTargetEntitiesFromListForEntity(EntitiesInRange, Model.OwnEntity, AttackConfig);
            // Sorts nearest first. Distances are truncated to whole units before subtracting, so
            // targets 2.3 and 2.9 away compare equal while 1.9 and 2.1 differ.
            potentialTargets.Sort((Entity x, Entity y) =>
            {
                if (Model == null) //um misteriösen fehler abzufangen in Tests...
                {
                    return 0;
                }
                float distanceX = (Model.OwnEntity.transform.position - x.transform.position).magnitude;
                float distanceY = (Model.OwnEntity.transform.position - y.transform.position).magnitude;
                return (int)distanceX - (int)distanceY;
            });

            List<Entity> sortedList = new List<Entity>();

            if (IgnoreVisBlocker)
            {
                sortedList = potentialTargets;
            }
            else
            {
                Vector3 sourcePosition = Model.OwnEntity.transform.position;
                // Walks outward from the nearest target. Air units always count as visible; ground
                // units are visible only when the raycast to them hits nothing on the VisBlocker
                // layer.
                for (int i = 0; i < potentialTargets.Count; i++)
                {
                    bool isAir = potentialTargets[i].Model.EntityConfig.UnitType == UnitType.Air;
                    bool hit = !isAir;
                    if (!isAir)
                    {
                        Vector3 targetPosition = potentialTargets[i].transform.position;
                        hit = Physics2DHelper.RaycastHitsColliderWithLayer(sourcePosition, targetPosition, "VisBlocker");
                    }

                    if (!hit)
                    {
                        // The first visible target and everything after it are kept without
                        // further checks; if none is visible, the list stays empty.
                        sortedList = potentialTargets.GetRange(i, potentialTargets.Count - i);
                        break;
                    }
                }
            }
            EnemiesInRange = sortedList;
        }
        // The previous target was read before the rebuild, so listeners fire only when element 0
        // actually changes.
        if (oldEntityTarget != CurrentAttackTarget)
        {
            OnTargetChanged.Invoke(CurrentAttackTarget);
        }
    }

    private void HandleAttackingAllowedChanged(bool newAllowedState)
    {
        if (!newAllowedState)
        {
            if (BurstCoroutine != null)
            {
                StopCoroutine(BurstCoroutine);
                BurstCoroutine = null;
            }

            if (ControlAttackAnimation)
            {
                Model.FireOnStopAttackingSpecific();
            }
        }
    }

    /// <summary>
    /// The running burst coroutine, or null; stun, kill and AttackingAllowed handling check it to
    /// stop a burst.
    /// </summary>
    private Coroutine BurstCoroutine;
    /// <summary>
    /// Called each tick from outside. The stopwatch advances only while the unit is not stunned.
    /// Suicidal and minion-exit attacks skip the alignment check. The timer restarts before
    /// shooting, so the next attack is timed from this one even while a burst is still running.
    /// </summary>
    public void UpdateAttack()
    {
        if (!Model.IsStunned)
        {
            UpdateTimeUntilAttack();
        }

        if (CurrentAttackTarget != null && AttackReady && AttackingAllowed)
        {
            bool isTurretAlignedToTarget = TurretAlignedToTarget() || AttackConfig.AttackType == AttackType.Suicidal || AttackConfig.AttackType.HasFlag(AttackType.ExitMinion);
            if (isTurretAlignedToTarget)
            {
                ResetAttackTimer();

                HandleReadyToShoot();
            }
        }


        if (EntitiesInMinRange.Count > 0)
        {
            // Entities inside the minimum range are removed from range every tick and the
            // min-range list is emptied; the loop walks backwards so removals do not shift indices
            // not yet visited.
            for (int i = EntitiesInMinRange.Count - 1; i >= 0; i--)
            {
                RemoveEntityInRange(EntitiesInMinRange[i]);
                EntitiesInMinRange.Remove(EntitiesInMinRange[i]);
            }
        }
    }

    public void UpdateTimeUntilAttack()
    {
        AttackStopwatch.UpdateTime();
    }

    private void ResetAttackTimer()
    {
        AttackStopwatch.Start(AttackSpeed.AsFloat());
    }

    private bool TurretAlignedToTarget()
    {
        // Precondition: CurrentAttackTarget is not null.
        Vector3 direction = CurrentAttackTarget.transform.position - transform.position;
        float angleItAimsTo = VectorHelper.SignedAngleBetween(direction, transform.up);
        return Mathf.Abs(angleItAimsTo) < AllowedAttackRadius;
    }

    void HandleReadyToShoot()
    {
        // Listeners on the model learn of every shot attempt first.
        Model.FireOnShooting(this);

        // If this is true, the attack damage will only occur if the OnShoot
        // event happens as an animation event, which then calls
        // HandleAnimatorShoot.
        if (ControlAttackAnimation && !IsBurstAttack)
        {
            Model.FireOnStartAttackingSpecific();
            // Animated attacks that are not bursts end their animation after
            // AnimationLengthOverride seconds; bursts instead start and stop it around the
            // coroutine.
            StartCoroutine(Co_WaitBeforeStopAttackAnim());
        }

        if (!WaitWithAttackForAnimationEvent)
        {
            AttackCurrentTarget();
        }
    }

    void HandleAnimatorShoot(int handlerIndex)
    {
        // Animation events carry a weapon index, so only the matching handler fires, and nothing
        // happens without a target.
        if (handlerIndex == WeaponIndex && CurrentAttackTarget != null)
        {
            AttackCurrentTarget();
        }
    }

    private void AttackCurrentTarget()
    {
        OnAttacking(CurrentAttackTarget);
        // Suicidal attacks reduce the model's own health by its full current amount.
        if (AttackConfig.AttackType == AttackType.Suicidal)
        {
            Model.AdjustHealth(-Model.CurrentHealth.AsFloat(), true);
        }
        else if (AttackConfig.AttackType.HasFlag(AttackType.ExitMinion))
        {
            Model.FireOnMinionExit();
        }
        else if (AttackPrefabs != null && AttackPrefabs.Length > 0)
        {
            currentProctileNumber = 0;
            // Each prefab needs a spawn position with the same index.
            if (AttackSpawnPositions.Length < AttackPrefabs.Length)
            {
                throw new Exception(LOG_TAG + ": Less SpawnPositions than AttackPrefabs!");
            }
            if (AttackPrefabs.Length > 1)
            {
                if (IsBurstAttack)
                {
                    // A burst of N prefabs passes N-1; ShootBurst adds a leading zero, so N shots
                    // are still scheduled.
                    ShootBurst(AttackPrefabs.Length - 1, BurstFrequenz);
                }
                else
                {

                    // Without bursts, all prefabs fire in the same frame, each from its own spawn
                    // position.
                    for (int i = 0; i < AttackPrefabs.Length; i++)
                    {
                        ShootProjectile();
                    }
                }
            }
            else
            {
                ShootProjectile();
            }
        }
        else
        {
            // With no prefabs, damage is applied instantly to the target at its position.
            DirectDamageHandler damageHandler = new DirectDamageHandler(Model.OwnEntity, Model.PlayerSlotBelongingTo, CurrentAttackTarget.Model.PlayerSlotBelongingTo);
            damageHandler.DamageEntity(DamageDefinition, CurrentAttackTarget, CurrentAttackTarget.transform.position);
        }
    }

    /// <summary>
    /// Builds the shot times: a leading 0, then i * burstFrequenz for i from 0 to
    /// projectileCount-1. With 3 prefabs (projectileCount 2) and frequency 0.2, the times are 0, 0,
    /// 0.2, giving three shots.
    /// </summary>
    void ShootBurst(int projectileCount, float burstFrequenz)
    {
        List<float> positions = new List<float>();
        positions.Add(0);
        for (int i = 0; i <= projectileCount - 1; i++)
        {
            positions.Add(i * burstFrequenz);
        }
        BurstCoroutine = StartCoroutine(Co_ShootBurst(positions));
    }

    /// <summary>
    /// Fires at most one shot per frame. Each frame the first pending time is compared with the
    /// elapsed time and removed once it is reached, so two times of 0 fire on consecutive frames.
    /// When the list is empty, the burst cleans up through StopBurstAttack.
    /// </summary>
    IEnumerator<int> Co_ShootBurst(List<float> shotIntervals)
    {
        if (ControlAttackAnimation)
        {
            HandleBurstStart();
        }
        Stopwatch intervalWatch = new Stopwatch();
        float totalWaitTime = shotIntervals.LastElement();
        intervalWatch.Start(totalWaitTime);
        while (shotIntervals.Count > 0)
        {
            intervalWatch.UpdateTime();
            if (shotIntervals[0] <= intervalWatch.TimePassedSinceStart)
            {
                shotIntervals.RemoveAt(0);
                ShootProjectile();
            }
            yield return 0;
        }

        StopBurstAttack();
    }

    private void StopBurstAttack()
    {
        if (BurstCoroutine != null)
        {
            StopCoroutine(BurstCoroutine);
        }
        if (ControlAttackAnimation)
        {
            HandleBurstFinished();
        }
        BurstCoroutine = null;
    }

    private void HandleBurstStart()
    {
        Model.FireOnStartAttackingSpecific();
    }

    private void HandleBurstFinished()
    {
        Model.FireOnStopAttackingSpecific();
    }

    private void ShootProjectile()
    {
        // Burst shots can arrive after the target is gone; they are skipped.
        if(CurrentAttackTarget == null)
        {
            return;
        }
        if (IsContinuousAttack)
        {
            if (LaserProjectile != null)
            {
                // An existing laser just deals another tick of damage, with no new object and no
                // OnProjectileFired event.
                LaserProjectile.ApplyDamage();
                return;
            }
            else
            {
                OnProjectileFired.Invoke(currentProctileNumber);
                GameObject projectileObject = CreateProjectileObject();
                LaserProjectile = projectileObject.GetComponent<Laser>();
                LaserProjectile.SetupLaser(AttackSpawnPositions[0].gameObject);
                LaserProjectile.setAttackType(AttackConfig.AttackType);
                LaserProjectile.ApplyDamage();
            }
        }
        else
        {
            OnProjectileFired.Invoke(currentProctileNumber);
            CreateProjectileObject();
        }
    }

    private IEnumerator<WaitForSeconds> Co_WaitBeforeStopAttackAnim()
    {
        yield return new WaitForSeconds(AnimationLengthOverride);

        Model.FireOnStopAttackingSpecific();
    }

    private GameObject CreateProjectileObject()
    {
        // Prefab and spawn point share the current index, which advances only when there are
        // several prefabs.
        GameObject projectile = AttackPrefabs[currentProctileNumber];
        Vector3 position = AttackSpawnPositions[currentProctileNumber].position;
        GameObject objectInstance = Instantiate(projectile, position, Quaternion.identity);

        ProjectileBase projectileBase = objectInstance.GetComponent<ProjectileBase>();

        if (projectileBase != null)
        {
            WeaponEffectDefinition newDamageDef = AttackConfig.WeaponEffectDefinition;
            // The effect value is split across the prefabs, e.g. 30 with 3 prefabs gives 10 per
            // projectile.
            newDamageDef.EffectValue /= AttackPrefabs.Length;
            projectileBase.Initialize(Model.OwnEntity, CurrentAttackTarget, Model.PlayerSlotBelongingTo, newDamageDef);
        }
        if (AttackPrefabs.Length > 1)
        {
            currentProctileNumber++;
        }

        return objectInstance;
    }

    private void HandleEntityInRangeKilled(Entity entity)
    {
        // Unsubscribes first, stops any burst, then drops the entity, which rebuilds the enemy
        // list if it was the target.
        entity.Model.OnDestroyed -= HandleEntityInRangeKilled;
        entity.Model.OnCurrentHealthChanged -= HandleEntityHealthChanged;
        if (BurstCoroutine != null)
        {
            StopBurstAttack();
        }

        RemoveEntityInRange(entity);
    }

    public void HandleSuicideDamage()
    {
        // Deals area damage at the handler's position against the enemy slot, using the first
        // attack prefab.
        AreaDamageHandler damageHandler = new AreaDamageHandler(Model.OwnEntity, AttackPrefabs[0], Model.PlayerSlotBelongingTo, Player.GetEnemySlotForSlot(Model.PlayerSlotBelongingTo));
        damageHandler.DamageAllEnemyEntitiesAtLocation(DamageDefinition, transform.position);
    }

    #region Functions for Minion entities
    public void MinionSetCurrentTarget(Entity newTarget)
    {
        // Only minion-controlled handlers accept targets this way, and in multiplayer only on the
        // master client.
        if (!MinionControlled || (GameManager.IsMultiplayer && !PhotonNetwork.isMasterClient))
        {
            return;
        }
        // The pool is replaced by exactly the given target, or emptied for null, and the enemy
        // list is rebuilt from it.
        EntitiesInRange.Clear();
        if (newTarget != null)
        {
            EntitiesInRange.Add(newTarget);
        }

        UpdateEnemiesInRangeList();
    }

    private void SyncTarget(Entity entity)
    {
        Model.OwnEntity.SyncAttackHandlerTarget(this, entity);
    }

    /// <summary>
    /// Applies a target decided elsewhere: moves the destroyed and health subscriptions from the
    /// old target to the new one, makes it the only enemy and raises OnTargetChanged. Reading
    /// CurrentAttackTarget here can itself call SyncTarget.
    /// </summary>
    public void SyncCurrentTarget(Entity newEntityTarget)
    {
        if (CurrentAttackTarget == newEntityTarget)
        {
            return;
        }
        if (CurrentAttackTarget != null)
        {
            CurrentAttackTarget.Model.OnDestroyed -= HandleEntityInRangeKilled;
            CurrentAttackTarget.Model.OnCurrentHealthChanged -= HandleEntityHealthChanged;
        }

        EnemiesInRange.Clear();
        if (newEntityTarget != null)
        {
            EnemiesInRange.Add(newEntityTarget);
            OnTargetChanged.Invoke(newEntityTarget);

            newEntityTarget.Model.OnDestroyed += HandleEntityInRangeKilled;
            newEntityTarget.Model.OnCurrentHealthChanged += HandleEntityHealthChanged;
        }
        else
        {
            OnTargetChanged.Invoke(null);
        }
    }
    #endregion Functions for Minion entities
    #endregion private functions
}
