using System;

/// <summary>
/// What the AI knows of a card (by id and level) or of a unit in play. The values come from the
/// unit's EntityConfig; health comes from the unit's model while it is in play.
/// </summary>
public class UnitInformation
{
    public string UniqueID { get; private set; }
    public int UnitLevel { get; private set; }
    public EntityConfig EntityConfig { get; private set; }

    /// <summary>
    /// The unit in play, or null for a card.
    /// </summary>
    public Entity EntityRepresenting { get; private set; }

    /// <summary>Use this for cards, e.g. hand cards.</summary>
    public UnitInformation(string id, int level)
    {
        UniqueID = id;
        UnitLevel = level;
        EntityConfig = EntityConfig.GetConfigForUnitId(id, level);
    }

    /// <summary>Use this for units in play.</summary>
    public UnitInformation(Entity entity)
    {
        EntityRepresenting = entity;
        EntityConfig = entity.Model.EntityConfig;
        UniqueID = EntityConfig.UniqueID;
        UnitLevel = EntityConfig.Level;
    }

    /// <summary>
    /// Parsed from the unit's AIInfo; None when it has none.
    /// </summary>
    public UnitStatus UnitStatus
    {
        get
        {
            if (string.IsNullOrEmpty(EntityConfig.AIInfo))
            {
                return UnitStatus.None;
            }
            return (UnitStatus)Enum.Parse(typeof(UnitStatus), EntityConfig.AIInfo);
        }
    }

    public UnitType UnitType { get { return EntityConfig.UnitType; } }

    /// <summary>
    /// The energy the card costs.
    /// </summary>
    public int TotalCost { get { return EntityConfig.CPCost; } }

    /// <summary>
    /// The card's cost shared among the units it spawns.
    /// </summary>
    public float CostPerSingleUnit { get { return (float)EntityConfig.CPCost / Math.Max(1, EntityConfig.Count); } }

    /// <summary>
    /// The damage of the spell, or else of the primary weapon; 0 for a heal or no weapon.
    /// </summary>
    public float Damage
    {
        get { WeaponEffectDefinition? effect = DamageEffect; return effect.HasValue ? effect.Value.EffectValue : 0f; }
    }

    public float TowerDamage
    {
        get { WeaponEffectDefinition? effect = DamageEffect; return effect.HasValue ? effect.Value.BaseBuildingEffectValue : 0f; }
    }

    /// <summary>The main weapon's effect when it deals damage, else null.</summary>
    private WeaponEffectDefinition? DamageEffect
    {
        get
        {
            WeaponConfig weapon = MainWeapon;
            return weapon == null || weapon.WeaponEffectDefinition.WeaponEffectType != WeaponEffectType.Damage
                ? (WeaponEffectDefinition?)null : weapon.WeaponEffectDefinition;
        }
    }

    public float AreaDamageRadius
    {
        get { return MainWeapon == null ? 0f : MainWeapon.WeaponEffectDefinition.AreaEffectRadius; }
    }

    public float Range
    {
        get { return MainWeapon == null ? 0f : MainWeapon.AttackRange.AsFloat(); }
    }

    public float MaxHealth
    {
        get { return EntityRepresenting != null ? EntityRepresenting.Model.MaxHealth : EntityConfig.MaxHealth; }
    }

    /// <summary>
    /// A card's unit has full health.
    /// </summary>
    public float RemainingHealth
    {
        get { return EntityRepresenting != null ? EntityRepresenting.Model.CurrentHealth.AsFloat() : MaxHealth; }
    }

    /// <summary>
    /// Whether the unit in play stands in any of the given map areas; a card stands nowhere.
    /// </summary>
    public bool IsAtPos(AreaPosition pos)
    {
        if (EntityRepresenting == null || MapAreaHandler.Instance == null)
        {
            return false;
        }
        return (MapAreaHandler.Instance.GetAreaPositionOfEntity(EntityRepresenting) & pos) != 0;
    }

    private WeaponConfig MainWeapon
    {
        get
        {
            if (EntityConfig.SpellConfig != null)
            {
                return EntityConfig.SpellConfig;
            }
            WeaponConfig primary = null;
            if (EntityConfig.WeaponConfigs != null)
            {
                EntityConfig.WeaponConfigs.TryGetValue(WeaponType.Primary, out primary);
            }
            return primary;
        }
    }
}
