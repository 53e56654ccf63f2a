using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one reward's icon, name and the number of wins required to get it.
/// </summary>
public class PrizeDisplayHandler : MonoBehaviour
{
    #region Fields
    [SerializeField]
    private Image iconHolder = null;
    [SerializeField]
    private Text rewardNameTF = null;
    [SerializeField]
    private Text winsNeededTF = null;
    #endregion


    public void Initialise(string rewardID, int winsNeeded)
    {
        // Find the reward data and then match it to the 
        //      reward ui config in globaldata
        RewardUIConfig config = GlobalAppData.instance.getIconAndNameForReward(
            GlobalAppData.instance.rewardDictionary[rewardID]);

        iconHolder.sprite = config.icon;
        rewardNameTF.text = config.name;
        winsNeededTF.text = winsNeeded.ToString() + " x Wins Needed";
    }
}
