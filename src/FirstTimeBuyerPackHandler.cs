/*
 * Shows a first-time buyer offer. The header is formatted with a value from arenaDataList, read at
 * the current arena level minus one. The soft and hard currency amounts and a crate reward are
 * shown; the crate is resolved by id and arena level. The bundle's localized price completes the
 * offer, and Hide turns the pack's elements off again.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirstTimeBuyerPackHandler : MonoBehaviour
{
    [SerializeField]
    Text headerTF;
    [SerializeField]
    GameObject[] firstTimeBuyerPackElements;
    [SerializeField]
    Image boxRewardImage;
    [SerializeField]
    Text[] rewardTFs;
    [SerializeField]
    Text priceTF;

    public void Initialise(rewardData SCrewards, rewardData HCrewards, rewardData boxReward, currencyBundleData bundleData)
    {
        // This default applies at arena level 0 or below; at arena level 3, for example, the value
        // comes from arenaDataList[2].
        int value = 5;
        if (GlobalAppData.instance.getArenaLevel() > 0)
        {
            value = GlobalAppData.instance.arenaDataList[GlobalAppData.instance.getArenaLevel() - 1].firstTimeBuyerPackValue;
        }

        string formattedHeader = StringUtility.GetLocalizedString("FirstTimeBuyerHeader");
        formattedHeader = string.Format(formattedHeader, value);

        headerTF.text = formattedHeader;
        foreach(GameObject obj in firstTimeBuyerPackElements)
        {
            obj.SetActive(true);
        }
        // rewardTFs needs at least three entries, in this order: the SCrewards amount, the
        // HCrewards amount, then the crate name.
        rewardTFs[0].text = "x" + SCrewards.amount;
        rewardTFs[1].text = "x" + HCrewards.amount;

        string id = string.Empty;

        // An item id ending in 'x' has that character replaced by the arena level, so "crate_x" at
        // level 4 becomes "crate_4". Any other id leaves id empty when it is passed to
        // getCrateInfo.
        if (boxReward.itemID[boxReward.itemID.Length - 1] == 'x')
        {
            id = boxReward.itemID.Substring(0, boxReward.itemID.Length - 1);
            id += GlobalAppData.instance.getArenaLevel();
        }
        StoreCrateData crateInfo = BackendManager.Instance.getCrateInfo(id, GlobalAppData.instance.getArenaLevel());
        rewardTFs[2].text = StringUtility.GetLocalizedString(crateInfo.name + "_name");
        boxRewardImage.sprite = GlobalAppData.instance.GetUnitIcon(crateInfo.iconId);
        priceTF.text = bundleData.localizedPriceString;
    }

    public void Hide()
    {
        foreach (GameObject obj in firstTimeBuyerPackElements)
        {
            obj.SetActive(false);
        }
    }
}
