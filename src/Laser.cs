/*
 * Draws a beam from an origin object to its target and deals damage when ApplyDamage is called.
 * Initialize records the starting damage. SetupLaser sets the origin, subscribes to the level's
 * shield event and draws the first line. Each update then redraws toward the target body, unless
 * the beam has been redirected onto a shield. With the Increasing attack type, every hit raises
 * the damage and widens the beam; destroying the laser removes the shield subscription.
 */
using UnityEngine;

public class Laser : ProjectileBase {

	[SerializeField] LineRenderer lineRenderer;
	[SerializeField] float beamStartPower = 0.2f;
	[SerializeField] float beamIncrease = 0.1f;
	[SerializeField] bool IncreaseOverTime = true; 
	int startDamageAmount;
	AttackType attackType;

	int hitCount;
	[SerializeField] GameObject onHitEffect;

	GameObject LineOriginObj;

	public override void Initialize(Entity shootingEntity, Entity targetEntity, PlayerSlot playerDealingDmg, WeaponEffectDefinition dmgDef)
	{
		base.Initialize(shootingEntity, targetEntity, playerDealingDmg, dmgDef);
		
		// Captured before any hit, so each increase adds this original amount rather than
		// compounding.
		startDamageAmount = this.DamageDefinition.EffectValue; //damage
	}

	public void SetupLaser(GameObject originObject)
	{
		this.LineOriginObj = originObject;

        Level.Instance.OnShieldPlayed += this.HandleShieldPlayed;
		
		this.UpdateVizToTargetPos(TargetLocation);
	}

    private void HandleShieldPlayed()
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, which
        // covers the event arriving after destruction.
        if (this == null)
        {
            //Already Destroyed somehow
            Debug.Log("Uh oh.");
            return;
        }

        Debug.Log("Thats better");
        ProjectileBase.ShieldTestResult res = this.TestForShieldInWay(this.transform.position, this.TargetEntity.Model.Body.transform.position);

        // Retargets only when the blocking shield belongs to the same player as the current
        // target. The laser then stops following the body and points at the shield's hit position.
        if (res.ShieldIsInTheWay && res.ShieldEntity.Model.PlayerSlotBelongingTo == TargetEntity.Model.PlayerSlotBelongingTo && TargetEntity != null)
        {
            //UNREGISTER FROM DESTROYED EVENT FROM PREVIOUS ENTITY
            TargetEntity.Model.OnDestroyed -= this.HandleEntityDestroyed;

            //Use shield as our new target
            TargetEntity = res.ShieldEntity;
            //Make sure we didn't do this with the previous target
            TargetEntity.Model.OnDestroyed += this.HandleEntityDestroyed;

            this.ShootingAtShield = true;
            this.TargetLocation = res.HitPos;
            this.UpdateVizToTargetPos(TargetLocation);
        }
    }

    public void setAttackType(AttackType _attackType){
        attackType = _attackType;
    }

	private void UpdateVizToTargetPos(Vector3 pos)
	{
		lineRenderer.SetPosition(0, LineOriginObj.transform.position);
		lineRenderer.SetPosition(1, pos);
		if (onHitEffect != null)
		{
			onHitEffect.transform.position = pos;
		}
	}

	protected override void UpdateProjectile()
	{
		if (!this.ShootingAtShield)
		{
			this.UpdateVizToTargetPos(this.TargetEntity.Model.Body.transform.position);
		}
	}

	public void ApplyDamage()
	{
		DealDamage();	
	}

	protected override void HandleEntityDestroyed(Entity destroyedEntity)
	{
		base.HandleEntityDestroyed(destroyedEntity);
		FireOnDestroy();
	}

    protected override void DealDamage()
    {
        if (this.HasTargetEntity)
        {
            this.DamageHandler.DamageEntity(DamageDefinition, TargetEntity, TargetEntity.transform.position);
        }
        else
        {
            this.DamageHandler.DamageAllEnemyEntitiesAtLocation(this.DamageDefinition, this.TargetLocation);
        }

        // Masks out every bit but Increasing, so other flags in attackType have no effect here.
        AttackType increasing = attackType & AttackType.Increasing;

        if (increasing != 0)
        {
            if (IncreaseOverTime)
            {
                this.DamageDefinition.EffectValue += this.startDamageAmount;
            }
            // Width uses the count before incrementing, so with the defaults successive hits give
            // widths 0.2, 0.3, 0.4. With a starting damage of 10 and IncreaseOverTime on, the
            // damage after those hits becomes 20, 30, 40.
            float newWidth = beamStartPower + beamIncrease * hitCount;
            lineRenderer.SetWidth(newWidth, newWidth);
            hitCount++;
        }
    }
    public override void DestroyProjectile(ProjectileBase ignoredProjectile, GameObject ignoredGO, EntityTypes ignoredEntityType)
    {
        // Undoes the subscription made in SetupLaser, so the level event stops calling this laser.
        Level.Instance.OnShieldPlayed -= this.HandleShieldPlayed;
        base.DestroyProjectile(ignoredProjectile, ignoredGO, ignoredEntityType);
    }
}
