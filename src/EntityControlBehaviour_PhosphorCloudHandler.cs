/*
 * Drives a lingering cloud spell. A ghost only scales its position indicator and skips all timing.
 * A real cloud shows its damage indicator and effect. A stopwatch over the configured lifetime
 * then calls DealDamage at each AttackSpeed interval, using DamageAllEntitiesAtLocation, the
 * all-entities call rather than the enemy-only one. UpdateBehaviour must advance that stopwatch
 * every frame. When the lifetime ends, the damage animator is told to stop, and the entity is
 * killed once its AnimatorFinished state is entered.
 */
using UnityEngine;
using Warzone.DefinitionStructs.Enums;

public class EntityControlBehaviour_PhosphorCloudHandler : EntityBehaviourBase<EntityController>
{
    public GameObject PosIndicator;
    public GameObject DamageIndicator;
    public GameObject EffectObject;
    public Animator DamageAnimator;

    private Warzone.System.Stopwatch DealDamageWatch;
    private AreaDamageHandler DamageHandler;

    private int DamageCounter;

    public override string BehaviourId
    {
        get
        {
            return "PhosphorCloudHandler";
        }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        float aoeSize = Model.EntityConfig.SpellConfig.WeaponEffectDefinition.AreaEffectRadius;

        if (Model.IsGhost)
        {
            PosIndicator.transform.localScale = new Vector3(aoeSize, aoeSize, aoeSize);
            return;
        }

        DamageIndicator.transform.localScale = new Vector3(aoeSize, aoeSize, aoeSize);

        PosIndicator.SetActive(false);
        DamageIndicator.SetActive(true);
        EffectObject.SetActive(true);
        DealDamageWatch = new Warzone.System.Stopwatch();
        Model.EntityConfig.SpellConfig.WeaponEffectDefinition.SetSpreadEffectValues(Model.EntityConfig.LifeTime.AsFloat(), Model.EntityConfig.SpellConfig.AttackSpeed.AsFloat());
        DealDamageWatch.StartWithIntervals(Model.EntityConfig.LifeTime.AsFloat(), Model.EntityConfig.SpellConfig.AttackSpeed.AsFloat());
        DealDamageWatch.OnIntervalReached += HandleAttackIntervalReached;
        DealDamageWatch.OnTimeIsUp += HandleLifeTimeOver;

        DamageHandler = new AreaDamageHandler(Model.OwnEntity, null, Model.PlayerSlotBelongingTo, Player.GetEnemySlotForSlot(Model.PlayerSlotBelongingTo));

        DamageAnimator.GetBehaviour<AnimatorFinished>().OnStateEntered += HandleEffectStopped;
    }

    protected override void UpdateBehaviour()
    {
        // A ghost never creates DealDamageWatch in Setup, so this return also keeps the update
        // from touching it.
        if (Model.IsGhost)
        {
            return;
        }

        base.UpdateBehaviour();

        DealDamageWatch.UpdateTime();
    }

    private void HandleAttackIntervalReached()
    {
        DealDamage();
        // The counter rises only after DealDamage, so the first interval sees 0.
        DamageCounter++;
    }

    private void HandleLifeTimeOver()
    {
        StopEffect();
    }

    private void DealDamage()
    {
        DamageHandler.DamageAllEntitiesAtLocation(Model.EntityConfig.SpellConfig.WeaponEffectDefinition, Model.OwnEntity.transform.position);

        if (DamageCounter == 0)
        {
            // Only the first hit fires the impact event.
            Model.FireGenericEvent("PhosphorImpactDamage", null);
        }

        // Set after every hit, so from the second interval onward the definition carries this
        // flag.
        Model.EntityConfig.SpellConfig.WeaponEffectDefinition.OnlyUseStatModEffectDamage = true;
    }

    private void StopEffect()
    {
        // The entity stays alive until the stop animation reaches AnimatorFinished and calls
        // HandleEffectStopped.
        DamageAnimator.SetTrigger("stop");
        DamageIndicator.SetActive(false);
    }

    private void HandleEffectStopped()
    {
        Model.Kill();
    }
}
