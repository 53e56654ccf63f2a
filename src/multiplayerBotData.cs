/// <summary>
/// An AI opponent: its commander, level, energy and deck. unitData and unitLevel are
/// colon-separated lists matched by position.
/// </summary>
public class multiplayerBotData : IUniqueId
{
    public string uniqueID { get; set; }

    public string commander { get; set; }

    public string enemyName { get; set; }

    public int enemyLevel { get; set; }

    public float enemyEnergyMultiplier { get; set; }

    public float playerEnergyMultiplier { get; set; }

    public string unitData { get; set; }

    public string unitLevel { get; set; }

    public string specialUnit { get; set; }

    public int specialUnitLevel { get; set; }

    public int enemyHandSize { get; set; }
}
