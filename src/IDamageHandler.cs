using UnityEngine;

/// <summary>
/// Applies a projectile's weapon effect to one entity or to the enemies around a location.
/// </summary>
public interface IDamageHandler
{
    void DamageEntity(WeaponEffectDefinition dmgDef, Entity entity, Vector3 hitEffectPosOverride);
    void DamageAllEnemyEntitiesAtLocation(WeaponEffectDefinition dmgDef, Vector3 location);
}
