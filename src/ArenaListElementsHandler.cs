/*
 * Fills one row of the arena overview from an arenaData: arena number, a medal figure, the game
 * modes and the common and rare request and donation amounts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Com.Solnolio.Karma;

public class ArenaListElementsHandler : MonoBehaviour
{
    #region Fields
    [SerializeField]
    private Text arenaTF = null;
    [SerializeField]
    private Text medalsRequiredTF = null;
    [SerializeField]
    private Text[] gameModesTF = null;
    [SerializeField]
    private Text requestCommonTF = null;
    [SerializeField]
    private Text requestRareTF = null;
    [SerializeField]
    private Text donateCommonTF = null;
    [SerializeField]
    private Text donateRareTF = null;
    #endregion


    #region Life Time
    public void Initialise(arenaData _arenaData)
    {
        arenaTF.text  = _arenaData.Arena.ToString();
        // A GoDown of 0 is shown as 0; any other value is shown with 50 added, so 100 becomes 150.
        if(_arenaData.GoDown == 0)
            medalsRequiredTF.text = _arenaData.GoDown.ToString();
        else
            medalsRequiredTF.text = (_arenaData.GoDown + 50).ToString();

        // Each piece fills the slot with the same index and switches it on. There must be no more
        // pieces than gameModesTF slots, and slots past the piece count are left as they are.
        string[] gameModes = _arenaData.GameModes.Split(':'); //String encoded in backend like "gameMode":"gameMode"
        for (int i = 0; i < gameModes.Length; i++)
        {
            gameModesTF[i].text = gameModes[i];
            gameModesTF[i].gameObject.SetActive(true);
        }

        requestCommonTF.text = _arenaData.requestAmountCommon.ToString();
        requestRareTF.text = _arenaData.requestAmountRare.ToString();
        donateCommonTF.text = _arenaData.donateAmountCommon.ToString();
        donateRareTF.text = _arenaData.donateAmountRare.ToString();
        
    }
    #endregion
}
