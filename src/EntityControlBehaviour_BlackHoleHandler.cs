/*
 * Runs a spell entity that pulls, stuns and repeatedly damages enemies inside a circular range for
 * a configured lifetime. Setup sizes the markers and the relay's circle collider to the spell's
 * attack range, limits tracking to entities of other players, and creates two stopwatches and an
 * area damage handler. Dropping the entity plays the spawn animation, and the
 * BlackHoleImpactAnimationEvent stuns everything inside and starts both watches. While the
 * lifetime watch runs, each update pulls and stuns the tracked entities. When the lifetime ends
 * the animator plays die, and entering its AnimatorFinished state kills the entity.
 */
using UnityEngine;
using Warzone.System;

public class EntityControlBehaviour_BlackHoleHandler : EntityBehaviourBase<EntityController>, IAnimationEventTarget
{
    private const string BLACK_HOLE_IMPACT_ANIMATION_EVENT_NAME = "BlackHoleImpactAnimationEvent";
    public Animator BlackHoleAnimator;
    public GameObject ImpactMarker;
    public GameObject PositionMarker;

    public Triggerable2DColliderRelay ColliderRelay;

    private float OuterRange;
    private float InnerRange;

    /// <summary>
    /// LifetimeWatch bounds the pull phase, and DamageTimer calls DealDamage on its interval event.
    /// Setup creates both, but only the impact event starts them.
    /// </summary>
    private Stopwatch LifetimeWatch;
    private Stopwatch DamageTimer;

    private AreaDamageHandler DamageHandler;

    /// <summary>
    /// Force applied per unit of distance from the centre; see GetPullStrengthFromMagnitude.
    /// </summary>
    public float PullStrength = 10f;

    public override string BehaviourId
    {
        get
        {
            return "BlackHoleHandler";
        }
    }

    private float LifeTime
    {
        get
        {
            return this.Model.EntityConfig.LifeTime.AsFloat();
        }
    }

    private float AttackSpeed
    {
        get
        {
            return this.Model.EntityConfig.SpellConfig.AttackSpeed.AsFloat();
        }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);

        this.BlackHoleAnimator.GetBehaviour<AnimatorFinished>().OnStateEntered += this.HandleReadyToDestroy;

        this.OuterRange = this.Model.EntityConfig.SpellConfig.AttackRange.AsFloat();
        this.InnerRange = this.Model.EntityConfig.SpellConfig.WeaponEffectDefinition.AreaEffectRadius;
        this.PositionMarker.transform.localScale = new Vector3(this.OuterRange, this.OuterRange, this.OuterRange);
        this.ImpactMarker.transform.localScale = new Vector3(this.OuterRange, this.OuterRange, this.OuterRange);

        // With this filter the relay only tracks entities whose player differs from the owner's,
        // so the pull and stun loops never act on the owner's side.
        this.ColliderRelay.EntityTrackingTestDelegate = this.EntityFilterDelegate;
        CircleCollider2D collider = this.ColliderRelay.Collider as CircleCollider2D;
        collider.radius = this.OuterRange;

        this.Model.EntityConfig.SpellConfig.WeaponEffectDefinition.SetSpreadEffectValues(this.LifeTime, this.AttackSpeed);

        this.DamageTimer = new Stopwatch();
        this.LifetimeWatch = new Stopwatch();
        this.DamageTimer.OnIntervalReached += this.DealDamage;
        this.LifetimeWatch.OnTimeIsUp += this.HandleLifeTimeOver;

        this.DamageHandler = new AreaDamageHandler(this.Model.OwnEntity, null, this.Model.PlayerSlotBelongingTo, Player.GetEnemySlotForSlot(this.Model.PlayerSlotBelongingTo));
    }

    private bool EntityFilterDelegate(Entity entity)
    {
        if (entity.Model.PlayerSlotBelongingTo != this.Model.PlayerSlotBelongingTo)
        {
            return true;
        }

        return false;
    }

    private void HandleReadyToDestroy()
    {
        this.Model.Kill();
    }

    protected override void UpdateBehaviour()
    {
        base.UpdateBehaviour();
        // The pull loop below runs only while the lifetime watch reports running with time left.
        this.LifetimeWatch.UpdateTime();

        if (this.DamageTimer.IsRunning)
        {
            this.DamageTimer.UpdateTime();
        }

        if (!this.LifetimeWatch.IsRunning || this.LifetimeWatch.RunningTimeLeft <= 0f)
        {
            return;
        }

        foreach (Entity entity in ColliderRelay.EntitiesInCollider)
        {            
            // The vector points from the entity to the black hole's centre, so the force pulls the
            // entity inward.
            Vector2 vectorDiff = (this.Model.OwnEntity.transform.position.ToVector2() - entity.transform.position.ToVector2());

            float distMagn = vectorDiff.magnitude;

            Vector2 direction = vectorDiff.normalized;

            // Strength grows linearly with distance. With PullStrength 10, an entity 2 units away
            // gets a force of 20 and one 0.5 units away gets 5, so the pull is weakest near the
            // centre.
            float pullStrength = this.GetPullStrengthFromMagnitude(distMagn);

            Vector2 force = direction * pullStrength;

            entity.Model.Rigidbody2D.AddForce(force);

            // Any tracked entity without a mod named Stun, such as one that entered after the
            // impact, is stunned for the remaining lifetime, so stuns end with the pull.
            if (!entity.Model.HasStatMod("Stun"))
            {
                this.StunEntity(entity, this.LifetimeWatch.RunningTimeLeft);
            }
        }
    }

    private float GetPullStrengthFromMagnitude(float distMagn)
    {
        return distMagn * this.PullStrength;
    }

    private void StunEntity(Entity entity, float duration)
    {
        entity.Model.AddStatMod(StatModDefinition.GetTimedModWithName("Stun", 1f, duration, StatModInfluenceType.Additional), OriginDefinition.GetStandardBehaviourOrigin(this.BehaviourId, this.Model.OwnEntity));
    }

    private void HandleLifeTimeOver()
    {
        // Unsubscribes so that this handler sets the die trigger at most once.
        this.LifetimeWatch.OnTimeIsUp -= this.HandleLifeTimeOver;
        this.BlackHoleAnimator.SetTrigger("die");
    }

    protected override void HandleEntityDropped()
    {
        base.HandleEntityDropped();
        this.BlackHoleAnimator.SetTrigger("spawn");
    }

    private void HandleBlackHoleImpact()
    {
        this.Model.FireGenericEvent("BlackHoleImpact", null);

        // Every entity in range at the moment of impact is stunned for the full lifetime.
        foreach (Entity entity in this.ColliderRelay.EntitiesInCollider)
        {
            this.StunEntity(entity, this.LifeTime);
        }

        this.DamageTimer.StartWithIntervals(this.LifeTime, this.AttackSpeed);
        this.LifetimeWatch.Start(this.LifeTime);
    }

    private void DealDamage()
    {
        this.DamageHandler.DamageAllEnemyEntitiesAtLocation(this.Model.EntityConfig.SpellConfig.WeaponEffectDefinition, this.Model.OwnEntity.transform.position);
    }

    /// <summary>
    /// Called from animation events. Any name other than the impact event is only logged as a
    /// warning.
    /// </summary>
    public void HandleEventWithName(string eventName)
    {
        if (eventName == BLACK_HOLE_IMPACT_ANIMATION_EVENT_NAME)
        {
            this.HandleBlackHoleImpact();
        }
        else
        {
            Debug.LogWarning(this.BehaviourId + ": Unhandled Animation event: " + eventName);
        }
    }
}
