/*
 * Fills the level-up popup each time it is enabled, from the current level info in GlobalAppData.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerLevelUpPopupHandler : MonoBehaviour
{
    [SerializeField]
    Text levelTF;
    [SerializeField]
    Text heroUnitLevelTF;
    [SerializeField]
    Text lootChestsPerDayTF;
    [SerializeField]
    Text messageTF;

    private void OnEnable()
    {
        playerLevelConfig info = GlobalAppData.instance.GetPlayerLevelInfo();
        levelTF.text = info.playerLevel.ToString();
        heroUnitLevelTF.text = info.herounitLevel.ToString();
        // An exact match, so the clan message shows only at that one level and is cleared at every
        // other level, higher ones included.
        if(info.playerLevel == GlobalAppData.instance.globalVariableDictionary.clanUnlockLevelRequirement())
        {
            messageTF.text = StringUtility.GetLocalizedString("levelUp_clanUnlocked");
        }
        else
        {
            messageTF.text = string.Empty;
        }        
    }
}
