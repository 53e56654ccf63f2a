using System;
using UnityEngine;

/// <summary>
/// Mutable client state for free and battle chests; the counters start at zero for a new instance.
/// </summary>
public class FreeChestData
{
    public FreeChestData()
    {
    }

    /// <summary>
    /// whenever chest is unlocked or not
    /// </summary>
    public bool bChestReady;

    /// <summary>
    /// Defaults to DateTime.MinValue until it is assigned.
    /// </summary>
    public DateTime unlockTime;

    /// <summary>
    /// how many chests collected each day only one allowed
    /// </summary>
    public int chestsCollectedToday = 0;

    /// <summary>
    /// counts how many towers destroyed more than one allowed to unlock chest
    /// </summary>
    public int towersDestroyed = 0;

    /// <summary>
    /// whenever full stack of battle chests is reached you cant collect them anymore
    /// until it is below the max stack limit
    /// </summary>
    public bool bCanClaimBattleChest;
}
