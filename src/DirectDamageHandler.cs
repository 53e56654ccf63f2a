/*
 * Delivers a weapon effect to one given entity only; the location-based calls log an error and do
 * nothing. DamageEntity wraps the definition in a WeaponEffect tagged with the dealing player's
 * slot. It passes that effect, together with the source entity, to the target's controller.
 */
using UnityEngine;

public class DirectDamageHandler : IDamageHandler
{
	private Entity DamageSourceEntity;

	public DirectDamageHandler(Entity sourceEntity, PlayerSlot playerDealingDmg, PlayerSlot enemyPlayer)
	{
		this.PlayerDealingDamage = playerDealingDmg;
		this.EnemyPlayerSlot = enemyPlayer;

		DamageSourceEntity = sourceEntity;
	}

	public PlayerSlot EnemyPlayerSlot { get; private set; }

	public PlayerSlot PlayerDealingDamage { get; private set; }

	public void DamageAllEnemyEntitiesAtLocation(WeaponEffectDefinition dmgDef, Vector3 location)
	{
		Debug.LogError("DirectDamageHandler: Trying to deal damage at location. Not allowed for DirectDamageHandler.");
	}

	public void DamageAllEntitiesAtLocation(WeaponEffectDefinition dmgDef, Vector3 location)
	{
		Debug.LogError("DirectDamageHandler: Trying to deal damage at location. Not allowed for DirectDamageHandler.");
	}

	/// <summary>
	/// hitEffectPosOverride is not used, and no effect is spawned here.
	/// </summary>
	public void DamageEntity(WeaponEffectDefinition dmgDef, Entity entity, Vector3 hitEffectPosOverride)
	{
		WeaponEffect damage = new WeaponEffect() { SlotDealingEffect = this.PlayerDealingDamage, WeaponEffectDefinition = dmgDef };

        entity.Controller.ReceiveWeaponEffect(damage, DamageSourceEntity);
    }
}
