/// <summary>
/// Service active flag with a general version string plus separate iOS and Android versions.
/// </summary>
public class ServiceStatus
{
    public bool active { get; set; }

    public string version { get; set; }

    public string iOSVersion { get; set; }

    public string AndroidVersion { get; set; }
}
