/*
 * Applies a weapon effect to enemy entities inside a circle and spawns visual effects scaled to
 * that circle. All three public damage calls go through DamageEntitiesAtPosInRange. It looks up
 * entities around a point and sends a WeaponEffect, tagged with the dealing player slot, to each
 * one whose unit type matches the definition's area target types. It then plays the hit effect
 * plus an area indicator. The indicator comes from the constructor when one is given, otherwise it
 * is loaded from Resources on each hit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AreaDamageHandler : IDamageHandler
{
	public GameObject HitEffect;
	public GameObject AreaDmgIndicator;
	public Entity DamageSourceEntity;

	public AreaDamageHandler(Entity sourceEntity, GameObject hitEffect, GameObject areaDmgIndicator, PlayerSlot ownSlot, PlayerSlot enemySlot)
	{
		this.EnemyPlayerSlot = enemySlot;
		this.PlayerDealingDamage = ownSlot;
		this.HitEffect = hitEffect;
		this.AreaDmgIndicator = areaDmgIndicator;
		this.DamageSourceEntity = sourceEntity;
	}

	/// <summary>
	/// Leaves AreaDmgIndicator null, so every hit loads the default indicator from Resources
	/// instead.
	/// </summary>
	public AreaDamageHandler(Entity sourceEntity, GameObject hitEffect, PlayerSlot ownSlot, PlayerSlot enemySlot)
	{
		this.EnemyPlayerSlot = enemySlot;
		this.PlayerDealingDamage = ownSlot;
		this.HitEffect = hitEffect;
		this.DamageSourceEntity = sourceEntity;
	}

	public PlayerSlot EnemyPlayerSlot { get; private set; }

	public PlayerSlot PlayerDealingDamage { get; private set; }

	public void DamageAllEntitiesAtLocation(WeaponEffectDefinition dmgDef, Vector3 location)
	{
		DamageEntitiesAtPosInRange(location, dmgDef, false);
	}

	public void DamageAllEnemyEntitiesAtLocation(WeaponEffectDefinition dmgDef, Vector3 location)
	{
		DamageEntitiesAtPosInRange(location, dmgDef, true);
	}

	public void DamageEntity(WeaponEffectDefinition dmgDef, Entity entity, Vector3 hitEffectPosOverride)
	{
		// The entity argument is not used; the hit lands as an area blast centred on
		// hitEffectPosOverride.
		DamageEntitiesAtPosInRange(hitEffectPosOverride, dmgDef, true);
	}

	private void DamageEntitiesAtPosInRange(Vector3 pos, WeaponEffectDefinition dmgDef, bool onlyEnemyEntities)
	{
		// A radius of zero or less is rejected with an exception, so every area hit needs a
		// positive AreaEffectRadius.
		if (dmgDef.AreaEffectRadius <= 0)
		{
			throw new Exception("AreaDamageHandler: dmgDef needs to define an area damage radius!");
		}

        List<Entity> foundEntities = this.FindEntitiesInRange(pos, dmgDef.AreaEffectRadius, onlyEnemyEntities);

		this.DealDamageToEntitiesInList(foundEntities, dmgDef);

		// Effects are skipped when EffectValue is exactly zero, after damage has already been
		// dealt.
		if (dmgDef.EffectValue == 0)
		{
			return;
		}

		this.PlayEffectsAtPos(pos, dmgDef.AreaEffectRadius);
	}

	private void PlayEffectsAtPos(Vector3 pos, float radius)
	{
		if (this.HitEffect != null)
		{
			CreateAndPlayEffect(this.HitEffect, pos, radius);
		}

		if (this.AreaDmgIndicator != null)
		{
			CreateAndPlayEffect(this.AreaDmgIndicator, pos, radius);
		}
		else
		{
			GameObject areaDmgIndicator = Resources.Load("Effects/AreaDamageIndicator") as GameObject;
			CreateAndPlayEffect(areaDmgIndicator, pos, radius);
		}
	}

	private void CreateAndPlayEffect(GameObject effect, Vector3 pos, float radius)
	{
		GameObject effectInstance = GameObject.Instantiate(effect);
		pos.z = 0; //we're working in 3D space but all our game objects are 2d on the ground so their z should always be zero
		effectInstance.transform.position = pos;
		// The radius is used directly as a uniform scale, e.g. radius 3 gives a scale of (3, 3,
		// 3).
		effectInstance.transform.localScale = new Vector3(radius, radius, radius);
	}

	private void DealDamageToEntitiesInList(List<Entity> entities, WeaponEffectDefinition dmgDef)
	{
		foreach (Entity currentEntity in entities)
		{
			if (!dmgDef.AreaOfEffectTargetTypes.HasFlag(currentEntity.Model.EntityConfig.UnitType))
			{
				//Ignore this
				continue;
			}
			//only deal damage to enemies in area
			WeaponEffect damage = new WeaponEffect() { SlotDealingEffect = this.PlayerDealingDamage, WeaponEffectDefinition = dmgDef };
            
            currentEntity.Controller.ReceiveWeaponEffect(damage, DamageSourceEntity);
		}
	}

    private List<Entity> FindEntitiesInRange(Vector3 posInWorldSpace, float radius, bool onlyEnemyEntities = false)
    {
        // The circle query is made for PlayerDealingDamage, so the results are the entities the
        // helper treats as that player's enemies.
        List<Entity> foundEntities = PhysicsCastHelper.GetEnemyEntitiesForPlayerInCircularArea(posInWorldSpace, radius, PlayerDealingDamage);

        return foundEntities;
    }
}
