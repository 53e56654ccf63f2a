using System;

/// <summary>
/// Weapon definition for a unit; actionDataID points to the primary damage entry.
/// </summary>
[Serializable]
public class attackData : IUniqueId
{
#region IUniqueId interface

    public string uniqueID { get; set; }

#endregion

    public string name { get; set; }

    public string unitName { get; set; }

    public string attackTypes { get; set; }

    public float range { get; set; }

    /// <summary>
    /// minimum distance to closest enemy unit - to be allowed to hit them
    /// </summary>
    public float minRange { get; set; }

    public float attackSpeed { get; set; }

    public float rotationSpeed { get; set; }

    public bool bAttackBuilding { get; set; }

    public bool bAttackGround { get; set; }

    public bool bAttackAir { get; set; }

    /// <summary>
    /// reference you to actionData collection --> primary damage
    /// </summary>
	public string actionDataID { get; set; }

    /// <summary>
    /// how fast single shots will be shoot (3 shots per second = 0.33f) (multiple shots per second = 0.17 to 0.25)
    /// </summary>
    public float burstFrequenz { get; set; }

    /// <summary>
    /// amount of damage deployed by single shot: default 1 two or three are burst damages e.g. MG)
    /// </summary>
    public int burstCount { get; set; }

    /// <summary>
    /// can hit these targets in this situation e.g. FireCannon --> Land & Sea but NOT Air
    /// </summary>
    public string targetFilter { get; set; }

    /// <summary>
    /// Hit internal type of target, for instance a red unit can hit the enemie type Unit.
    /// </summary>
    public string targetFilterType { get; set; }

    /// <summary>
    /// if set to true it allows unit to attack neutral units
    /// </summary>
    public bool bAttackWhenNeutral { get; set; }

    /// <summary>
    /// Sets the attackdelay to 0 when a target enters the weapon range.
    /// </summary>
    public bool isResetable { get; set; }

    /// <summary>
    /// Filter for which side targets can be.
    /// </summary>
    public string playerSideFilter { get; set; }
}
