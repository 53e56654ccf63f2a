using UnityEngine;
using UnityEngine.UI;

// Not in prizeDisplayHandler.cs: that name differs from PrizeDisplayHandler.cs only by case.

/// <summary>
/// Shows one ladder season prize: its icon and name, its amount and the rank range that wins it.
/// </summary>
public class prizeDisplayHandler : MonoBehaviour
{
    #region Fields
    [SerializeField]
    private Image iconHolder = null;
    [SerializeField]
    private Text prizeNameTF = null;
    [SerializeField]
    private Text amountTF = null;
    [SerializeField]
    private Text rankTF = null;
    #endregion


    public void Initialise(LadderPrizeInfo prize)
    {
        // The prize's item is a reward row whose icon and name are matched in globaldata.
        RewardUIConfig config = GlobalAppData.instance.getIconAndNameForReward(
            GlobalAppData.instance.rewardDictionary[prize.itemID]);

        iconHolder.sprite = config.icon;
        prizeNameTF.text = config.name;
        amountTF.text = prize.amount.ToString();

        // Positions count from 0: maxPos is the best rank of the range, minPos the last, e.g. 1 and
        // 9 show "#2 - #10".
        if (prize.maxPos == prize.minPos)
        {
            rankTF.text = "#" + (prize.minPos + 1).ToString();
        }
        else
        {
            rankTF.text = "#" + (prize.maxPos + 1).ToString() + " - #" + (prize.minPos + 1).ToString();
        }
    }
}
