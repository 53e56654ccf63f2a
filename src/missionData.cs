/// <summary>
/// A campaign mission: its bot opponent plus the map, mode and rewards.
/// </summary>
public class missionData : multiplayerBotData
{
    public int arena { get; set; }

    public int difficulty { get; set; }

    public string scene { get; set; }

    /// <summary>
    /// The scene for A/B test group C.
    /// </summary>
    public string sceneC { get; set; }

    /// <summary>
    /// A GameMode name.
    /// </summary>
    public string gameMode { get; set; }

    public float enemyBBHPFactor { get; set; }

    public float playerHeroEnergyMultiplier { get; set; }

    public float enemyHeroEnergyMultiplier { get; set; }

    /// <summary>
    /// Reward ids for a score of 1, 2 and 3.
    /// </summary>
    public string reward1 { get; set; }

    public string reward2 { get; set; }

    public string reward3 { get; set; }

    /// <summary>
    /// The commander that winning unlocks, or empty.
    /// </summary>
    public string unlockHero { get; set; }
}
