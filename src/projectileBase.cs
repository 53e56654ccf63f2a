/*
 * Abstract base for projectiles that fly from their own position toward an entity or a point and
 * damage on arrival. Initialize picks the target and redirects it to an enemy shield found by a 2D
 * raycast on the way. Setup then records start and target positions, picks an area or direct
 * damage handler from the damage radius, and starts the lifetime stopwatch. Each frame, Update
 * runs the movement hook and then the lifetime check, which raises OnDestroyProjectile when time
 * is up. DealDamage damages the target, plays the hit effect, raises OnHitTarget, and ends the
 * projectile at once or after AfterHitLifetime.
 */
using UnityEngine;
using Warzone;

public abstract class ProjectileBase : MonoBehaviour
{
    #region Fields


    #region SerializeFields

    /// <summary>
    /// TotalTimeToReachTargetLocation divides distance by this value, so a Speed of zero yields an
    /// infinite travel time.
    /// </summary>
    [SerializeField] protected float Speed;
    [SerializeField] protected GameObject HitEffect;
    /// <summary>
    /// The stopwatch is started with this value only when it is above zero.
    /// </summary>
    [SerializeField] protected float Lifetime;

    #endregion //SerializeFields

    /// <summary>
    /// When above zero, DealDamage hides the renderer and effect group and disables the component.
    /// The destroy event is then raised after this delay rather than at once.
    /// </summary>
    public float AfterHitLifetime;

    public MeshRenderer Renderer;

    public GameObject DeactivateOnHitEffectsGrp;
    public GameObject AreaDamageRadiusIndicator;

    protected PlayerSlot EnemyPlayerSlot;

    protected Vector3 TargetLocation;
    protected WeaponEffectDefinition DamageDefinition;
    protected Warzone.System.Stopwatch LifetimeWatch;

    /// <summary>
    /// HasTargetEntity reads this backing field directly, so that check skips the warning the
    /// TargetEntity getter logs when it is unset.
    /// </summary>
    Entity _targetEntity;

    protected Vector3 StartPos;

    protected IDamageHandler DamageHandler;

    public GameObject ProjectileBody;

    protected Entity ShootingEntity;

    protected bool ShootingAtShield;

    /// <summary>
    /// When cleared, DealDamage does not end the projectile. With AfterHitLifetime above zero, the
    /// component is still disabled.
    /// </summary>
    protected bool DestroyOnDealDamage = true;

    #endregion //Fields

    #region Properties
    protected Entity TargetEntity
    {
        get
        {
            // Logs and returns null rather than throwing. The entity-based travel properties
            // dereference the result, so they need HasTargetEntity to be checked first.
            if (_targetEntity == null)
            {
                Debug.LogWarning("Trying to access not set entity.");
                return null;
            }
            return _targetEntity;
        }
        set { _targetEntity = value; }
    }

    protected bool HasTargetEntity
    {
        get { return _targetEntity != null; }
    }

    protected Vector3 TravelVectorToLocation
    {
        // Example: StartPos (0,0,0) and TargetLocation (3,4,0) give (3,4,0), whose magnitude of 5
        // is TotalDistanceToTargetLocation.
        get { return TargetLocation - StartPos; }
    }

    protected Vector3 TravelVectorToLocationNormalized
    {
        get { return TravelVectorToLocation.normalized; }
    }

    protected float TotalDistanceToTargetLocation
    {
        get { return (TargetLocation - StartPos).magnitude; }
    }

    protected Vector3 TravelVectorToEntity
    {
        // Measures to the model body's position, while TotalDistanceToTargetEntity measures to the
        // entity's own transform, so the two can disagree.
        get { return TargetEntity.Model.Body.transform.position - StartPos; }
    }

    protected Vector3 TravelVectorToEntityNormalized
    {
        get { return TravelVectorToEntity.normalized; }
    }

    protected float TotalDistanceToTargetEntity
    {
        get { return (TargetEntity.transform.position - StartPos).magnitude; }
    }

    protected float TotalTimeToReachTargetLocation
    {
        // Example: a distance of 10 at Speed 4 gives 1/4 × 10 = 2.5.
        get { return 1 / Speed * TotalDistanceToTargetLocation; }
    }

    protected float TravelTimeNormalized
    {
        // Zero at launch and 1 once the straight-line travel time has passed. For example, 1.25
        // passed out of 2.5 gives 0.5.
        get { return LifetimeWatch.TimePassedSinceStart / TotalTimeToReachTargetLocation; }
    }

    #endregion //Properties

    #region Delegates

    /// <summary>
    /// Both events start with an empty handler that nothing can unsubscribe, so raising them never
    /// meets a null delegate.
    /// </summary>
    public event System.Action<ProjectileBase> OnHitTarget = projectileHitting => { };
    public event System.Action<ProjectileBase, GameObject, EntityTypes> OnDestroyProjectile = (projectileHitting, unit, type) => { };

    #endregion //Delegates

    #region Members

    /// <summary>
    /// Aims at the target's body position and takes the enemy slot from the target's owner. It
    /// subscribes to the target's destruction before handing on to the position overload, which may
    /// swap the target for a shield.
    /// </summary>
    public virtual void Initialize(Entity shootingEntity, Entity targetEntity, PlayerSlot playerDealingDamage, WeaponEffectDefinition dmgDef)
    {
        Vector3 startPos = targetEntity.Model.Body.transform.position;

        PlayerSlot ownSlot = playerDealingDamage;
        PlayerSlot enemySlot = targetEntity.Model.PlayerSlotBelongingTo;

        TargetEntity = targetEntity;
        targetEntity.Model.OnDestroyed += HandleEntityDestroyed;

        Initialize(shootingEntity, startPos, ownSlot, enemySlot, dmgDef);
    }

    public virtual void Initialize(Entity shootingEntity, Vector3 targetPos, PlayerSlot ownSlot, PlayerSlot enemySlot, WeaponEffectDefinition dmgDef)
    {
        ShootingEntity = shootingEntity;
        // The raycast runs in 2D from the current position to the target, and the z components are
        // dropped.
        ShieldTestResult shieldTestResult = TestForShieldInWay(transform.position, targetPos);
        // Only a shield owned by the enemy slot redirects the shot. Other shields on the path are
        // passed through.
        if (shieldTestResult.ShieldIsInTheWay && shieldTestResult.ShieldEntity.Model.PlayerSlotBelongingTo == enemySlot)
        {
            if (TargetEntity != null)
            {
                // Unsubscribes from the original target before switching, so that target's
                // destruction no longer reaches this projectile.
                TargetEntity.Model.OnDestroyed -= HandleEntityDestroyed;

                TargetEntity = shieldTestResult.ShieldEntity;
                TargetEntity.Model.OnDestroyed += HandleEntityDestroyed;
                ShootingAtShield = true;
            }


            // HitPos is a Vector2, so the target position passed on has z set to 0. A
            // position-only shot just aims at the shield point, with ShootingAtShield left false.
            Setup(shieldTestResult.HitPos, ownSlot, enemySlot, dmgDef);
        }
        else
        {
            Setup(targetPos, ownSlot, enemySlot, dmgDef);
        }
    }

    protected virtual void Setup(Vector3 targetPos, PlayerSlot ownSlot, PlayerSlot enemySlot, WeaponEffectDefinition dmgDef)
    {
        // All travel vectors and times measure from the position at setup, not from where the
        // projectile is later.
        StartPos = transform.position;
        TargetLocation = targetPos;
        EnemyPlayerSlot = enemySlot;

        // A radius above zero selects area damage, which also receives the hit effect and radius
        // indicator. A radius of zero or less gives direct damage.
        if (dmgDef.AreaEffectRadius > 0)
        {
            DamageHandler = new AreaDamageHandler(ShootingEntity, HitEffect, AreaDamageRadiusIndicator, ownSlot, EnemyPlayerSlot);
        }
        else
        {
            DamageHandler = new DirectDamageHandler(ShootingEntity, ownSlot, enemySlot);
        }

        DamageDefinition = dmgDef;
        LifetimeWatch = new Warzone.System.Stopwatch();
        if (Lifetime > 0)
        {
            LifetimeWatch.Start(Lifetime);
        }

        if (ProjectileBody != null)
        {
            ProjectileBody.transform.LookAt(targetPos);
        }

        // Adds DestroyProjectile as a handler, so raising OnDestroyProjectile destroys this
        // GameObject along with running any other subscribers.
        OnDestroyProjectile += DestroyProjectile;
    }

    protected virtual void HandleEntityDestroyed(Entity destroyedEntity)
    {
        // Only unsubscribes. TargetEntity stays set, so HasTargetEntity stays true after the
        // target is gone.
        TargetEntity.Model.OnDestroyed -= HandleEntityDestroyed;
    }

    public virtual void DestroyProjectile(ProjectileBase ignoredProjectile, GameObject ignoredGO, EntityTypes ignoredEntityType)
    {
        Destroy(this.gameObject);
    }

    #endregion //Members

    #region MonoBehaviour

    public void Update()
    {
        // Movement runs before the lifetime check, so on the frame when time runs out the
        // projectile still moves once.
        UpdateProjectile();
        UpdateLifetime();
    }

    #endregion

    #region Methods

    protected virtual void UpdateProjectile()
    {
        // The base class only has this guard. Overrides such as SeekerMissile's supply the
        // movement.
        if (!enabled)
        {
            return;
        }
    }

    private void UpdateLifetime()
    {
        LifetimeWatch.UpdateTime();

        if (LifetimeWatch.TimeIsUp)
        {
            FireOnDestroy();
        }
    }

    protected virtual void PlayOnHitEffect()
    {
        if (HitEffect != null)
        {
            GameObject effect = Instantiate(HitEffect, transform.position, HitEffect.transform.rotation);
        }
    }

    protected virtual void PlayOnHitEffectAtLocation(Vector3 location)
    {
        if (HitEffect != null)
        {
            GameObject effect = Instantiate(HitEffect, location, HitEffect.transform.rotation);
        }
    }

    protected void FireOnHitTarget()
    {
        OnHitTarget(this);
    }

    protected void FireOnDestroy()
    {
        //If Entity is destroyed before LifetimeOver then this is needed
        if (this != null)
        {
            OnDestroyProjectile(this, gameObject, EntityTypes.Projectiles);
        }
    }

    /// <summary>
    /// Has the shape of a single-Entity handler. The argument is ignored and the behaviour matches
    /// the parameterless overload.
    /// </summary>
    protected void FireOnDestroy(Entity doesntMatter)
    {
        //If Entity is destroyed before LifetimeOver then this is needed
        if (this != null)
        {
            OnDestroyProjectile(this, gameObject, EntityTypes.Projectiles);
        }
    }

    protected virtual void DealDamage()
    {
        // A set target takes the damage at TargetLocation. Without one, only an area handler still
        // hits enemies around the point, and a direct shot deals nothing.
        if (HasTargetEntity)
        {
            DamageHandler.DamageEntity(DamageDefinition, TargetEntity, TargetLocation);
        }
        else if (DamageHandler is AreaDamageHandler)
        {
            DamageHandler.DamageAllEnemyEntitiesAtLocation(DamageDefinition, TargetLocation);
        }

        PlayOnHitEffect();

        if (AfterHitLifetime > 0)
        {
            if (DestroyOnDealDamage)
            {
                // The projectile lingers hidden for AfterHitLifetime, so anything outside
                // DeactivateOnHitEffectsGrp can keep playing before the destroy event is raised.
                Invoke("FireOnDestroy", AfterHitLifetime);
            }

            if (Renderer != null)
            {
                Renderer.enabled = false;
            }

            if (DeactivateOnHitEffectsGrp != null)
            {
                DeactivateOnHitEffectsGrp.SetActive(false);
            }

            // A disabled MonoBehaviour gets no Update calls, so neither movement nor the lifetime
            // check runs during the delay.
            enabled = false;
        }
        else if (DestroyOnDealDamage)
        {
            FireOnDestroy();
        }

        // Raised after the destroy path has started. Unity destroys objects only at the end of the
        // frame, so handlers still see the projectile.
        FireOnHitTarget();
    }

    protected struct ShieldTestResult
    {
        public bool ShieldIsInTheWay;
        public Vector2 HitPos;
        public Entity ShieldEntity;
    }

    /// <summary>
    /// Casts along the 2D path and keeps the first (nearest) qualifying shield hit. With no such
    /// hit the default result has ShieldIsInTheWay false.
    /// </summary>
    protected ShieldTestResult TestForShieldInWay(Vector2 startPos, Vector2 targetPos)
    {
        Vector2 directionVector = targetPos - startPos;
        Vector2 directionVectorNormalized = directionVector.normalized;
        float totalDistance = Vector2.Distance(startPos, targetPos);

        RaycastHit2D[] hits = Physics2D.RaycastAll(startPos, directionVectorNormalized, totalDistance);
        ShieldTestResult returnStruct = new ShieldTestResult();

        foreach (RaycastHit2D hit in hits)
        {
            // The layer is looked up by name for each hit, and hits on any other layer are
            // skipped.
            if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Shield"))
            {
                Triggerable2DColliderRelay hitShieldRelay = Warzone.Helper.GameObjectExtensions.GetColliderRelay(hit.collider.gameObject);
                // Skips any shield whose collider currently contains the shooter, so a unit
                // standing inside a shield fires straight out of it.
                bool ignoreCheck = hitShieldRelay.EntitiesInCollider.Contains(ShootingEntity);
                if (ignoreCheck)
                {
                    continue;
                }

                returnStruct = new ShieldTestResult
                {
                    ShieldIsInTheWay = hit.collider != null,
                    HitPos = hit.point,
                    ShieldEntity = hit.collider != null ? hit.collider.gameObject.GetComponent<Entity>() : null,
                };
                break;
            }
        }

        return returnStruct;
    }

    #endregion //Methods
}
