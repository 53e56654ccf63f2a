/*
 * Strikes its target after a fixed delay instead of travelling. Initialize starts a lifetime watch
 * with a single interval of Delay, and that interval's callback deals the damage.
 */
using UnityEngine;

public class DelayedDirektStrike : ProjectileBase
{
    public int Delay;
    
    public override void Initialize(Entity shootingEntity, Entity targetEntity, PlayerSlot playerDealingDamage, WeaponEffectDefinition dmgDef)
    {
        base.Initialize(shootingEntity, targetEntity, playerDealingDamage, dmgDef);
        
        targetEntity.Model.OnDestroyed -= this.FireOnDestroy; //get rid of it here, we need to fire this later

        LifetimeWatch.StartWithSingleInerval(Lifetime, Delay);
        LifetimeWatch.OnIntervalReached += this.HandleDelayUp;
    }

    private void HandleDelayUp()
    {
        DealDamage();
    }

    /// <summary>
    /// Per-frame updates do nothing, so damage comes only from HandleDelayUp.
    /// </summary>
    protected override void UpdateProjectile()
    {
        //Do Nothing
    }
}
