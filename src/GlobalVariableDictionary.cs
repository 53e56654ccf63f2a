/*
 * Wraps a table of GlobalVariables records and exposes one typed getter per known setting name.
 * Most getters check ContainsKey and convert Value with Convert.ToInt32 or Convert.ToSingle. The
 * list getters and the tournament and wait-time getters go through GetCastedElement, which logs an
 * error for a missing key before returning its default. The dictionary field must be assigned
 * before any getter runs; the ContainsKey getters throw if it is null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Typed accessors over the global settings table. They return 0, null or string.Empty for a
/// missing key.
/// </summary>
public class GlobalVariableDictionary
{
    /// <summary>
    /// Keys are setting names such as GameTime; each value carries its payload untyped in
    /// GlobalVariables.Value.
    /// </summary>
    public Dictionary<string, GlobalVariables> dictionary;

    public string StartHand()
    {
        if (this.dictionary.ContainsKey("StartHand"))
        {
            // The as cast gives null when the stored Value is not a string, for example a number,
            // instead of throwing.
            return this.dictionary["StartHand"].Value as string;
        }

        return null;
    }

    public int GameTime()
    {
        if (this.dictionary.ContainsKey("GameTime"))
        {
            // Convert.ToInt32 accepts a boxed number or numeric string; a non-numeric string
            // throws FormatException, and a double rounds to nearest even, so 2.5 gives 2.
            return Convert.ToInt32(this.dictionary["GameTime"].Value);
        }

        return 0;
    }

    public int OverTime()
    {
        if (this.dictionary.ContainsKey("OverTime"))
        {
            return Convert.ToInt32(this.dictionary["OverTime"].Value);
        }
        return 0;
    }

    public int freeBoxRefillSpeed()
    {

        if (this.dictionary.ContainsKey("freeBoxRefillSpeed"))
        {
            return Convert.ToInt32(this.dictionary["freeBoxRefillSpeed"].Value);
        }
        return 0;
    }

    public int freeBoxMaximum()
    {
        if (this.dictionary.ContainsKey("freeBoxMaximum"))
        {
            return Convert.ToInt32(this.dictionary["freeBoxMaximum"].Value);
        }
        return 0;
    }

    public int battleBoxCooldownTime()
    {
        if (this.dictionary.ContainsKey("battleBoxCooldownTime"))
        {
            return Convert.ToInt32(this.dictionary["battleBoxCooldownTime"].Value);
        }
        return 0;
    }

    public int maxBattleBoxCount()
    {
        if (this.dictionary.ContainsKey("maxBattleBoxCount"))
        {
            return Convert.ToInt32(this.dictionary["maxBattleBoxCount"].Value);
        }
        return 0;
    }

    public float cardPrizeIncreaseFaktor()
    {
        if (this.dictionary.ContainsKey("cardPrizeIncreaseFaktor"))
        {
            // Convert.ToSingle parses a string Value with the current culture, whereas
            // GetCastedElement parses with the invariant culture.
            return Convert.ToSingle(this.dictionary["cardPrizeIncreaseFaktor"].Value);
        }
        return 0;
    }

    public int cardRequestCooldown()
    {
        if (this.dictionary.ContainsKey("cardRequestCooldown"))
        {
            return Convert.ToInt32(this.dictionary["cardRequestCooldown"].Value);
        }

        return 0;
    }

    public string TutorialCompleteMission()
    {
        if (this.dictionary.ContainsKey("TutorialCompleteMission"))
        {
            // ToString also accepts a non-string Value, so the number 3 comes back as "3".
            return this.dictionary["TutorialCompleteMission"].Value.ToString();
        }
        return string.Empty;
    }

    public List<string> TutorialMissionIds()
    {
        if (this.dictionary.ContainsKey("TutorialMissionIds"))
        {
            var stringValue = this.dictionary["TutorialMissionIds"].Value.ToString();
            // "a:b:c" gives three entries; an empty Value gives a list with one empty string.
            return new List<string>(stringValue.Split(':'));
        }
        return null;
    }

    public int campaignCount()
    {
        if (this.dictionary.ContainsKey("campaignCount"))
        {
            return Convert.ToInt32(this.dictionary["campaignCount"].Value);
        }
        return 0;
    }

    public List<int> GetUPGDelaySkipTime()
    {
        return GetSplittedElements<int>("upgDelaySkipTime");
    }

    public List<int> GetUPGCosts()
    {
        return GetSplittedElements<int>("upgDelaySkipCosts");
    }
    public List<int> GetUnlockSkipTimes()
    {
        return GetSplittedElements<int>("boxUnlockTimeBorders");
    }
    public List<int> GetUnlockSkipCosts()
    {
        return GetSplittedElements<int>("boxUnlockCredBorders");
    }

    public List<int> GetUnitTournamentLevelsPerRarity()
    {
        return GetSplittedElements<int>("tournamentCardLevels");
    }

    public int GetTournamentPlayerLevel()
    {
        // GetCastedElement<object> skips the float branch and returns Value unchanged; a missing
        // key yields null, which Convert.ToInt32 turns into 0 after the error log.
        return Convert.ToInt32(GetCastedElement<System.Object>("tournamentPlayerLevel"));
    }

    public int GetTournamentArenaLevel()
    {
        return Convert.ToInt32(GetCastedElement<System.Object>("tournamentArenaLevel"));
    }

    public int clanUnlockLevelRequirement()
    {
        if (this.dictionary.ContainsKey("clanUnlockLevelRequirement"))
        {
            return Convert.ToInt32(this.dictionary["clanUnlockLevelRequirement"].Value);
        }
        return 0;
    }

    public int challengeUnlockLevel()
    {
        if (this.dictionary.ContainsKey("challengeUnlockLevel"))
        {
            return Convert.ToInt32(this.dictionary["challengeUnlockLevel"].Value);
        }
        return 0;
    }

    public float GetDefaultPlayerEnergyProduction()
    {
        // Uses the float branch of GetCastedElement, so a stored int and the string "1.5" both
        // come back as float; a missing key logs and returns 0.
        return GetCastedElement<float>("DefaultPlayerEnergyProduction");
    }

    public float GetWaitTimeBeforeMatchingWithNPC()
    {
        return GetCastedElement<float>("WaitTimeBeforeMatchingWithNPC");
    }

    public float GetWaitTimeBeforeMatchingWithNPCInChallenge()
    {
        // The key differs from the method name: it ends in the plural InChallenges.
        return GetCastedElement<float>("WaitTimeBeforeMatchingWithNPCInChallenges");
    }

    private List<T> GetSplittedElements<T>(string elementName)
    {
        // Requesting string means a Value of another type throws InvalidCastException at the cast
        // instead of being converted.
        var serializedElements = GetCastedElement<string>(elementName);
        // Null covers both a missing key and a null Value, and both have already been logged.
        if (serializedElements == null)
        {
            return null;
        }

        return DeserializationHelper.GetParsedListFromSerializedList<T>(serializedElements);
    }

    /// <summary>
    /// Casts or parses a setting's Value to T. The null check logs and returns the default of T.
    /// </summary>
    private T GetCastedElement<T>(string elementName)
    {
        // A missing key yields null here and is covered by the null log below.
        object obj = DictionaryExtensions.GetValueOrNull(dictionary, elementName)?.Value;

        if (obj == null)
        {
            Debug.LogError("GlobalVariables: element to cast is null!");
            // default(T) is 0f for float and null for string and object.
            return default(T);
        }

        // Float takes a round trip through text because unboxing a boxed int or double straight to
        // float throws.
        if (typeof(T) == typeof(float))
        {
            // The text is formatted and parsed with the invariant culture, so a dot is the decimal
            // separator.
            var back = float.Parse(Convert.ToString(obj, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            // Boxed back to object so the generic cast to T compiles; at runtime it unboxes the
            // float.
            return (T)((object)back);
        }

        // For other T this is a plain cast or unbox, so the stored type must match T exactly: a
        // boxed long requested as int throws InvalidCastException.
        return (T)obj;
    }
}
