/// <summary>
/// The contents of an opened lucky box.
/// </summary>
public class luckyBoxInfo
{
    public int sc { get; set; }

    public int hc { get; set; }

    public string luckyBoxName { get; set; }

    public string luckyBoxID { get; set; }

    /// <summary>
    /// A fraction: 0.25 is 25 % more.
    /// </summary>
    public float bonusRate { get; set; }

    public luckyBoxCardInfo[] cards { get; set; }

    public LuckyBox.SlotType slotType { get; set; }
}
