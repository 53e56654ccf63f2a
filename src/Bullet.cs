/*
 * Moves a bullet in a straight line at constant speed from its start position toward the target,
 * and deals damage once its normalized travel time reaches 1.
 */
using UnityEngine;

public class Bullet : ProjectileBase {

	public override void Initialize(Entity shootingEntity, Entity targetEntity, PlayerSlot playerDealingDmg, WeaponEffectDefinition dmgDef)
	{
		base.Initialize(shootingEntity, targetEntity, playerDealingDmg, dmgDef);
		if (this.ProjectileBody != null)
		{
			this.ProjectileBody.transform.LookAt(TargetLocation);
		}
		else
		{
			Debug.Log(transform.name + " has no Projectile Body");
		}
	}

	protected override void UpdateProjectile()
	{            
		base.UpdateProjectile();        
		if (this.TravelTimeNormalized < 1)
		{
			// Position is recomputed from elapsed time rather than stepped, e.g. speed 5 after 2
			// seconds puts it 10 units along the direction from StartPos.
			Vector3 currentPos = StartPos + TravelVectorToLocationNormalized*LifetimeWatch.TimePassedSinceStart*Speed;
			
			this.transform.position = currentPos; 
		}
		else
		{
			DealDamage();
		}
	}
}
