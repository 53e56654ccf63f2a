/// <summary>
/// A news entry shown to all players; header and body are localisation keys.
/// </summary>
public class globalNews
{
    public string header { get; set; }

    public string body { get; set; }
}
