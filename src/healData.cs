using System;

/// <summary>
/// Heal definition; the heal scales on the Power curve by card level, like damage.
/// </summary>
[Serializable]
public class healData : weaponEffectData
{
    /// <summary>
    /// The base value at level 1.
    /// </summary>
    public int heal { get; set; }

    /// <summary>
    /// heal range of area effect
    /// </summary>
    public float areaHealRadius { get; set; }

    public string statMod { get; set; }

    /// <summary>
    /// Falls back to level 1 when the card is not in the local player's collection.
    /// </summary>
    public int TotalHealForLocalPlayer()
    {
        string cardId = GetCardId();

        var level =
                GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(cardId) ?
                GlobalAppData.instance.playerProfile.cardCollection[cardId].level : 1;

        return TotalHeal(level);
    }

    public int TotalHeal(int level)
    {
        return (int)this.GetLevelSpecificValue(this.heal, level, type: LevelIncreaseType.Power, roundToNearestInt: true);
    }
}
