using UnityEngine;

public struct WeaponEffectDefinition
{
    public int EffectValue;
    public int BaseBuildingEffectValue;
    public float AreaEffectRadius;
    public bool IsSpellEffect;
    public StatModDefinition StatMod;
    public WeaponEffectType WeaponEffectType;
    public UnitType AreaOfEffectTargetTypes;
    public bool OnlyUseStatModEffectDamage;
	public void SetSpreadEffectValues(float lifetime, float intervalSpeed){
		// Both divisions round down toward zero. For example lifetime 5 with interval 2 gives 2
		// ticks, so an EffectValue of 100 becomes 50 per tick. A lifetime shorter than the
		// interval counts as 1 tick, so the full value is kept.
		int ticksForDuration = Mathf.Max(1, (int) (lifetime / intervalSpeed));
		this.EffectValue = this.EffectValue / ticksForDuration;
		this.BaseBuildingEffectValue = this.BaseBuildingEffectValue / ticksForDuration;
		this.StatMod.Value = this.StatMod.Value / ticksForDuration;
	}

    public static WeaponEffectDefinition CreateSimpleDamageDefFromValue(int value, bool spellEffect)
    {
        return new WeaponEffectDefinition()
        {
            EffectValue = value,
            BaseBuildingEffectValue = value,
            IsSpellEffect = spellEffect
        };
    }

	/// <summary>
	/// BaseBuildingEffectValue and WeaponEffectType are left at their defaults.
	/// </summary>
	public static WeaponEffectDefinition CreateSimpleHealDefFromValue(int value)
	{
		return new WeaponEffectDefinition()
		{
			EffectValue = value,
		};
	}
}
