using System;
using UnityEngine;
using Warzone.Helper;

/// <summary>
/// Stat-modifier definition; GetStatModDefForId turns it into a runtime StatModDefinition for a
/// given level.
/// </summary>
public class StatModData : baseData
{
    public string name { get; set; }

    /// <summary>
    /// normalized statname
    /// when there are two effects which changes health at the same time it will be stacked
    /// </summary>
    public string statName { get; set; }

    /// <summary>
    /// scales with the effect value if type = RelativeToDamage
    /// </summary>
    public string valueType { get; set; }

    /// <summary>
    /// amount by which the attribute will be changed
    /// <see cref="statName"/>
    /// </summary>
    public float value { get; set; }

    /// <summary>
    /// duration stat mod is applied in seconds
    /// </summary>
    public float duration { get; set; }

    /// <summary>
    /// how much the duration will change with higher levels
    /// </summary>
    public float durationChangePerLevel { get; set; }

    /// <summary>
    /// stacks with equal types
    /// Behaviours: SlowStun, SpeedBuff, RegenOverTime, 
    /// </summary>
    public string type { get; set; }

    /// <summary>
    /// friendly is for units only effecting teammates, self means other units on the same target - buff, damage, debuff
    /// </summary>
    public string influenceType { get; set; }

    /// <summary>
    /// seconds for attach/deattach effects on influenced entities which are dynamic due to reposition
    /// </summary>
    public float tickInterval { get; set; }

    public string influenceTarget { get; set; }

    /// <summary>
    /// Throws KeyNotFoundException for an unknown id. With the default effectValue of 0, a
    /// RelativeToDamage mod gets a value of 0.
    /// </summary>
    public static StatModDefinition GetStatModDefForId(string id, int effectValue = 0, int level = 1)
    {
        var def = GlobalAppData.instance.statModsDictionary[id];

        StatModDefinition statMod = new StatModDefinition()
        {
            StatName = def.statName,
            Value = def.value,
            Duration = def.DurationForLevel(level),
            TickInterval = def.tickInterval,
            Type = EnumHelper.ParseValue<StatModType>(def.type),
            InfluenceType = EnumHelper.ParseValue<StatModInfluenceType>(def.influenceType),
            InfluenceTarget = EnumHelper.ParseValue<InfluenceTarget>(def.influenceTarget),
            UniqueId = id
        };

        // An exact, case-sensitive string compare; any other valueType keeps the flat value.
        if (def.valueType == "RelativeToDamage")
        {
            // value of effect damageData.value
            statMod.Value *= effectValue;
        }

        return statMod;
    }

    /// <summary>
    /// Scales duration with the default Power curve (1.1^(level-1)); durationChangePerLevel is not
    /// used here. For example 2s at level 3 gives about 2.42s.
    /// </summary>
    public float DurationForLevel(int level)
    {
        float value = GetLevelSpecificValue(duration, level);

        return value;
    }
}
