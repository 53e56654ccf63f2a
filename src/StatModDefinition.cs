/*
 * Value type describing one stat change: which stat, its value, how long and how often it acts,
 * and whether it adds or multiplies. The factories build Self-targeted mods with no tick interval.
 */
using UnityEngine;

public struct StatModDefinition{
	public string StatName;
	public float Value;
	public float Duration;
	public float TickInterval;
	public StatModType Type;
	public StatModInfluenceType InfluenceType;
	public InfluenceTarget InfluenceTarget;
	public string UniqueId;
	public static class StandardStatNames {
		public const string MaxHealth = "MaxHealth", CPCost = "CPCost", Stun = "Stun", MoveSpeed = "MoveSpeed", AttackSpeed = "AttackSpeed", DamageOverTime = "DamageOverTime";
	}
	
	/// <summary>
	/// Compares every field except UniqueId, using exact float equality, so definitions that differ
	/// only by id count as equal.
	/// </summary>
	public bool Equals(StatModDefinition otherStatMod){
		return StatName == otherStatMod.StatName &&
			Value == otherStatMod.Value &&
			Duration == otherStatMod.Duration &&
			TickInterval == otherStatMod.TickInterval &&
			Type == otherStatMod.Type &&
			InfluenceType == otherStatMod.InfluenceType &&
			InfluenceTarget == otherStatMod.InfluenceTarget;
	}

	/// <summary>
	/// Timed mod that lasts for the given duration.
	/// </summary>
	public static StatModDefinition GetTimedModWithName(string statName, float value, float duration, StatModInfluenceType influenceType){
		return new StatModDefinition(){
			StatName = statName,
			Value = value,
			Duration = duration,
			TickInterval = 0f,
			Type = StatModType.Timed,
			InfluenceType = influenceType,
			InfluenceTarget = InfluenceTarget.Self
		};
	}

	/// <summary>
	/// Like the timed factory, but with zero duration and type Permanent.
	/// </summary>
	public static StatModDefinition GetPermamentModWithName(string statName, float value, StatModInfluenceType influenceType){
		return new StatModDefinition(){
			StatName = statName,
			Value = value,
			Duration = 0f,
			TickInterval = 0f,
			Type = StatModType.Permanent,
			InfluenceType = influenceType,
			InfluenceTarget = InfluenceTarget.Self
		};
	}
}
