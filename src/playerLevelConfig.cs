/// <summary>
/// A player level: xp from xpBase up to (not including) xpNext.
/// </summary>
public class playerLevelConfig
{
    public int playerLevel { get; set; }

    public int herounitLevel { get; set; }

    public int xpBase { get; set; }

    public int xpNext { get; set; }
}
