/*
 * Holds weapon settings and two static helpers for choosing targets. One applies the weapon's id
 * filter. The other keeps entities on the side required by the shooter's WeaponTargetType and, for
 * healing weapons, only those below max health.
 */
using UnityEngine;
using TrueSync;
using System.Collections.Generic;

public class WeaponConfig {
    public WeaponType WeaponType;
    public float MinAttackRange;
    public FP AttackRange;
    public FP AttackSpeed;
    public FP TurretRotationSpeed;
    public UnitType AttackTargetTypes;
    public WeaponEffectDefinition WeaponEffectDefinition;
    public float BurstFrequenz;
    public AttackType AttackType;
    public List<string> TargetFilter;
    public TargetFilterType TargetFilterType;
    public bool AttackWhenNeutral;
    public int BurstCount;
    public bool Resettable;
    public List<PlayerSlot> PlayerSideFilter;

    private delegate bool IsTargetDelegate(Entity thisEntity, Entity otherEntity);

    /// <summary>
    /// A null config, a null filter list or another filter type allows the entity. For example,
    /// Exclude with list A rejects an entity whose id is A, while AllowOnly with that list accepts
    /// only that entity.
    /// </summary>
    public static bool GetIsAllowedFilterTarget(WeaponConfig config, Entity entity)
    {
        bool isValidTarget = true;
        if (config != null && config.TargetFilter != null){
            if (config.TargetFilterType == TargetFilterType.AllowOnly){
                isValidTarget = config.TargetFilter.Contains(entity.EntityId);
            }
            else if (config.TargetFilterType == TargetFilterType.Exclude){
                isValidTarget = !config.TargetFilter.Contains(entity.EntityId);
            }
        }
        return isValidTarget;
    }

    public static List<Entity> GetWeaponTargetEntitiesFromListForEntity(List<Entity> origList, Entity entity, WeaponConfig config){
		List<Entity> goodEntities = new List<Entity> ();
		// The side rule comes from the shooting entity's config, not from this weapon; an
		// unsupported type throws before any entity is checked.
		WeaponTargetType targetType = entity.Model.EntityConfig.WeaponTargetType;
		IsTargetDelegate isTargetDelegate;
		switch (targetType){
		case WeaponTargetType.EnemyUnits:
			isTargetDelegate = ((thisEntity, otherEntity) => { return otherEntity.Model.PlayerSlotBelongingTo != thisEntity.Model.PlayerSlotBelongingTo; } );
			break;
		case WeaponTargetType.OwnUnits:
			isTargetDelegate = ((thisEntity, otherEntity) => { return otherEntity.Model.PlayerSlotBelongingTo == thisEntity.Model.PlayerSlotBelongingTo; } );
			break;
		default:
			throw new System.Exception ("AttackHandler: Unhandled WeaponTargetType: " + targetType);
		}
		origList.ForEach((x) => { 
            // A null config counts as a non-healing weapon, so only the side check applies.
            bool isHealingWeapon = false;
            if (config != null)
            {
                isHealingWeapon = config.WeaponEffectDefinition.WeaponEffectType == WeaponEffectType.HealDamage;
            }
            // A healing weapon keeps only entities below max health, such as one at 80 of 100 but
            // not one at 100 of 100.
            bool isInNeedOfHealing = x.Model.CurrentHealth < x.Model.MaxHealth;
			bool isRightTarget = isTargetDelegate(entity.Model.OwnEntity, x);
            if ((!isHealingWeapon || isInNeedOfHealing) && isRightTarget)
            {
				goodEntities.Add(x);
			}
		});
		return goodEntities;
	}
}
