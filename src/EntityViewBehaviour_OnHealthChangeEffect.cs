/*
 * Switches the model to the hit-effect material when health falls from damage that is not
 * self-inflicted. When the Stopwatch started for HitEffectLength reports time up, the material for
 * the current player slot is restored. That Stopwatch is advanced from UpdateBehaviour.
 */
using UnityEngine;
using Warzone.System;

public class EntityViewBehaviour_OnHealthChangeEffect : EntityBehaviourBase<EntityView>
{
    public override string BehaviourId { get { return "OnHitEffect"; } }

    public bool FlashEffect;

    private Stopwatch EffectTimer;

    public float HitEffectLength = 0.01f;

    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        Model.OnCurrentHealthChanged += HandleHealthChanged;
        EffectTimer = new Stopwatch();
        EffectTimer.OnTimeIsUp += HandleEffectTimeUp;
    }
    
    private void HandleHealthChanged(Entity entity, float oldHealth, float newHealth, bool selfAfflicted)
    {
        // Self-inflicted losses are skipped. A rise goes to HandleEntityHealed, and an unchanged
        // value triggers neither branch.
        if (newHealth < oldHealth && !selfAfflicted)
        {
            HandleEntityDamaged();
        }
        if (newHealth > oldHealth)
        {
            HandleEntityHealed();
        }
    }

    private void HandleEntityDamaged()
    {
        // Each qualifying hit calls Start again with HitEffectLength before applying the hit
        // material.
        EffectTimer.Start(HitEffectLength);
        Model.SetupMaterialForTargetSlot(MaterialTarget.HitEffect);
    }

    private void HandleEntityHealed()
    {
       
       
    }

    private void HandleEffectTimeUp()
    {
        Model.SetupMaterialForCurrentPlayerSlot();
        EffectTimer.Stop();
    }

    /// <summary>
    /// This is the only place in this class where the timer is advanced, so restoring the material
    /// relies on this behaviour's update running.
    /// </summary>
    protected override void UpdateBehaviour()
    {
        if (EffectTimer.IsRunning)
        {
            EffectTimer.UpdateTime();
        }

    }

    protected override void HandleUnitDesroyed(Entity obj)
    {
        Model.OnCurrentHealthChanged -= HandleHealthChanged;
    }
}
