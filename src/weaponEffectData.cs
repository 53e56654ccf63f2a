using System;

/// <summary>
/// Base of the weapon effect rows (damage and heal); both share one dictionary by id.
/// </summary>
[Serializable]
public class weaponEffectData : baseData
{
    /// <summary>
    /// The area effect also hits air units.
    /// </summary>
    public bool bAOETargetAir { get; set; }

    /// <summary>
    /// The area effect also hits ground units.
    /// </summary>
    public bool bAOETargetGround { get; set; }

    /// <summary>
    /// The id of the unit card whose weapon uses this effect, or an empty string if no card does.
    /// </summary>
    public string GetCardId()
    {
        GlobalAppData data = GlobalAppData.instance;

        foreach (unitData unit in data.units)
        {
            if (string.IsNullOrEmpty(unit.attacks))
            {
                continue;
            }

            foreach (string weaponId in unit.attacks.Split(':'))
            {
                attackData weapon;
                if (data.weaponsDictionary.TryGetValue(weaponId, out weapon) && weapon.actionDataID == uniqueID)
                {
                    return unit.uniqueID;
                }
            }
        }

        return string.Empty;
    }
}
