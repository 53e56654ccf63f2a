/// <summary>
/// Per platform and client version: the server to use and the matchmaking version.
/// </summary>
public class versionConfig
{
    public string platform { get; set; }

    public string version { get; set; }

    /// <summary>
    /// A ServerType number.
    /// </summary>
    public int server { get; set; }

    public string matchmakingVersion { get; set; }

    public bool allowMultiplatformMatchmaking { get; set; }
}
