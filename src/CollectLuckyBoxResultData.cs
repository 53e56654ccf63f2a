/// <summary>
/// Result of collecting a lucky box: a RewardType, slot number, LuckyBoxUnlockInfo and a Box
/// holding a boxID.
/// </summary>
public class CollectLuckyBoxResultData
{
    public class Box
    {
        public string boxID { get; set; }
    }

    public enum RewardType
    {
        CoinBox = 0,
        UnlockableLuckyBoxInfo = 1
    }

    public RewardType Type;
    public int BoxSlot;

    public LuckyBoxUnlockInfo LBUnlockInfo;
    public Box BoxItem;
}
