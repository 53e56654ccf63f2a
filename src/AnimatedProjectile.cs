/*
 * Turns a projectile into an animated beam whose hits are timed by its animator. Setup rotates it
 * to face the same way as the primary weapon, hooks the animator's finish behaviour, then fires
 * the start trigger. When HandleAniDealDamageEvent runs, DealDamage box-casts forward and damages
 * every enemy of an allowed unit type. When the animator's finished behaviour is entered, the
 * projectile reports its own destruction. Both helper properties look up the shooter's primary
 * weapon again on every access.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimatedProjectile : ProjectileBase {
	
	public Animator ProjectileAnimator;

	private readonly string START_ANIM_TAG = "fire";
	private readonly int LASER_LENGTH = 50;

    private UnitType AttackTargetTypes
    {
        get
        {
            return ShootingEntity.Model.EntityConfig.WeaponConfigs[WeaponType.Primary].AttackTargetTypes;
        }
    }

    private AttackHandler PrimaryAttackHandler
    {
        get
        {
            // Find returns null when no handler has the Primary weapon type, which
            // HandleAniDealDamageEvent checks before damaging.
            return ShootingEntity.Model.AttackHandlers.Find(x => x.WeaponType == WeaponType.Primary);
        }
    }

    protected override void Setup(Vector3 targetPos, PlayerSlot ownSlot, PlayerSlot enemySlot, WeaponEffectDefinition dmgDef)
	{
		base.Setup(targetPos, ownSlot, enemySlot, dmgDef);
		
		//Rotate this so it goes into the same dir as the shooting entity is looking
		this.transform.Rotate(new Vector3(0, 0, PrimaryAttackHandler.transform.rotation.eulerAngles.z));
		
		this.SetupForAnimator();
		
		//Start Animation
		this.StartAnimation();
	}

	private void SetupForAnimator()
	{

		AnimatorFinished animatorFinished = ProjectileAnimator.GetBehaviour<AnimatorFinished>();

		// Setup subscribes here before StartAnimation fires the trigger, so the end of this run is
		// reported.
		animatorFinished.OnStateEntered += this.HandleAnimationFinished;
	}

	protected virtual void StartAnimation()
	{
		ProjectileAnimator.SetTrigger(START_ANIM_TAG);
	}

	
	public void HandleAniDealDamageEvent()
	{
		if(this.PrimaryAttackHandler != null)
		{
			this.DealDamage();
		}
	}

	protected override void DealDamage()
	{
		//Do my own box cast
		List<Entity> foundEnemyEntities = new List<Entity>();
		// Casts a 3 by 1 box from the projectile along its up axis for LASER_LENGTH (50) units,
		// angled by the shooter root's z rotation, and returns every collider it crosses.
		RaycastHit2D[] entitiesFound = Physics2D.BoxCastAll(transform.position, new Vector2(3, 1), PrimaryAttackHandler.transform.root.eulerAngles.z, this.transform.up, LASER_LENGTH);

		foreach (RaycastHit2D raycastHit in entitiesFound)
		{
			Entity foundEntity = raycastHit.collider.gameObject.GetComponent<Entity>();
			if (foundEntity == null)
			{
				continue;
			}
			bool isEnemy = foundEntity.Model.PlayerSlotBelongingTo != ShootingEntity.Model.PlayerSlotBelongingTo;

			// HasFlag is true only when every bit of the entity's unit type is also set in the
			// weapon's target types.
			bool isInTargetTypes = this.AttackTargetTypes.HasFlag(foundEntity.Model.EntityConfig.UnitType);

			if (isEnemy && isInTargetTypes)
			{
				foundEnemyEntities.Add(foundEntity);
			}
		}

		// Targets are gathered first and damaged in a second pass, so filtering sees the full cast
		// result before any damage is applied.
		foreach (Entity foundEnemyEntity in foundEnemyEntities)
		{
			this.DamageHandler.DamageEntity(this.DamageDefinition, foundEnemyEntity, foundEnemyEntity.transform.position);

			//Add a Hit effect
			this.PlayOnHitEffectAtLocation(foundEnemyEntity.Model.Body.transform.position);
		}
	}

	protected virtual void HandleAnimationFinished()
	{
		this.FireOnDestroy();
	}
}
