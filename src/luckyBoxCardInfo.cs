/// <summary>
/// An amount of one card from a lucky box.
/// </summary>
public class luckyBoxCardInfo
{
    public string id { get; set; }

    public int amount { get; set; }
}
