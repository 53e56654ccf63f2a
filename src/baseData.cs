using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * This class is used to store and retrieve referenced data ids.
 */
public class baseData : IUniqueId
{
    /// <summary>
    /// These fields are not used by GetLevelSpecificValue, which has its own default parameters
    /// with the same values.
    /// </summary>
    public readonly float LINEAR_CHANGE_PER_VALUE = 0.5f;
    public readonly float POWER_VALUE = 1.1f;

    protected enum LevelIncreaseType {
        Incremental,
        Power,
        Linear
    }

    public string uniqueID {
        get;
        set;
    }

    /// <summary>
    /// prevent Math infinity and NaN as results
    /// </summary>
    protected float GetLevelSpecificValue(
            float baseValue,
            int level,
            float specificLinearFactor = 0.5f,
            float specificPowerFactor = 1.1f,
            bool roundToNearestInt = false,
            LevelIncreaseType type = LevelIncreaseType.Power
    )
    {
        float result = 0f;

        switch (type) {
            case LevelIncreaseType.Incremental:
                // For example base 2 at level 4 gives 5.
                result = baseValue + (level - 1);
                break;
            case LevelIncreaseType.Power:
                // For example base 100 at level 3: 1.1^2 = 1.21, giving 121.
                var powResult = Mathf.Pow(specificPowerFactor, (level - 1));
                result = baseValue * powResult;
                break;
            case LevelIncreaseType.Linear:
                // Adds a linear share of the base per level, so level 1 gives baseValue.
                result = baseValue + baseValue * (specificLinearFactor * (level - 1));
                break;
            default:
                throw new Exception("baseData: Unhandled level increase type: " + type);
        }

        if (roundToNearestInt)
        {
            // Mathf.RoundToInt rounds .5 to the nearest even number.
            result = Mathf.RoundToInt(result);
        }

        return result;
    }

    /// <summary>
    /// "(Soldier)" --> returns this as a list of one element
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="value"></param>
    /// <returns></returns>
    protected List<T> GetListFromValue<T>(string value)
    {
        // Non-string types go through the typed parser; strings are split on ':'.
        if (typeof(T) != typeof(string))
        {
            return DeserializationHelper.GetParsedListFromSerializedList<T>(value);
        }

        // The "as" cast returns null if the helper's list is not List<T>.
        return DeserializationHelper.DeserializeElementList(value, ':') as List<T>;
    }
}
