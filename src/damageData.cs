using System;

/// <summary>
/// Damage definition; damage and towerDamage scale on the Power curve by card level.
/// </summary>
[Serializable]
public class damageData : weaponEffectData
{
    /// <summary>
    /// linear for swords, function for projectiles (arrows, cannons,..)
    /// </summary>
    public float speed { get; set; }

    /// <summary>
    /// The base value at level 1.
    /// </summary>
    public int damage { get; set; }

    public int towerDamage { get; set; }

    /// <summary>
    /// damage range of area effect/damage
    /// </summary>
    public float areaDamageRadius { get; set; }

    /// <summary>
    /// lower values for stronger slow down e.g. 0.25
    /// </summary>
    public float slowFactor { get; set; }

    /// <summary>
    /// will prevent moving and attacking, during the time
    /// </summary>
    public bool bStun { get; set; }

    /// <summary>
    /// remove special effects after duration seconds
    /// </summary>
    public float duration { get; set; }

    /// <summary>
    /// for repeated attacks over time (e.g. fireballs)
    /// </summary>
    public int ticks { get; set; }

    public float frequenzy { get; set; }

    public float damagePerTickInPercent { get; set; }

    public string statMod { get; set; }

    /// <summary>
    /// Falls back to level 1 when the card is not in the local player's collection.
    /// </summary>
    public int TotalDamageForLocalPlayer()
    {
        string cardId = GetCardId();

        var level =
                GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(cardId) ?
                GlobalAppData.instance.playerProfile.cardCollection[cardId].level : 1;

        return TotalDamage(level);
    }

    public int TotalTowerDamageForLocalPlayer()
    {
        string cardId = GetCardId();

        var level =
                GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(cardId) ?
                GlobalAppData.instance.playerProfile.cardCollection[cardId].level : 1;

        return TotalTowerDamage(level);
    }

    /// <summary>
    /// Rounded Power curve: 50 at level 4 gives 50 × 1.331 = 66.55, which rounds to 67.
    /// </summary>
    public int TotalDamage(int level)
    {
        int value = (int)this.GetLevelSpecificValue(this.damage, level, type: LevelIncreaseType.Power, roundToNearestInt:true);
        return value;
    }

    public int TotalTowerDamage(int level)
    {
        int value = (int)this.GetLevelSpecificValue(this.towerDamage, level, type: LevelIncreaseType.Power, roundToNearestInt: true);
        return value;
    }
}
