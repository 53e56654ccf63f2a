/// <summary>
/// Holds a clan's name and emblem id, with -1 used for no clan.
/// </summary>
public class ClanInfo
{
    public string ClanName;
    public int ClanEmblemId;
}
