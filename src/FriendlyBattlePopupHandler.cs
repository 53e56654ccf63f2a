/*
 * Lets the player pick a game mode for a clan friendly battle and request it from the backend.
 * Initialise fills the localized texts and three dropdown options. The fight button maps the
 * chosen index to a GameMode; on success the popup hides and the battle starts. If an error
 * returns a battle id, that request is cancelled, and a successful cancel sends the request again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FriendlyBattlePopupHandler : MonoBehaviour  {

    [SerializeField]
    private Text headerTF;

    [SerializeField]
    private Text selectionTF;

    [SerializeField]
    private Dropdown mapSelection;

    [SerializeField]
    private Text infoTF;

    [SerializeField]
    Text fightButtonTF;

    private string SelectedMap
    {
        get
        {
            return mapSelection.captionText.text;
        }
    }
    private int SelectedIndex
    {
        get
        {
            return mapSelection.value;
        }
    }

    public void Initialise()
    {
        gameObject.SetActive(true);

        headerTF.text = StringUtility.GetLocalizedString("clan_friendlyBattle");
        selectionTF.text = StringUtility.GetLocalizedString("clan_selectFriendlyBattleGameMode");
        infoTF.text = StringUtility.GetLocalizedString("clan_friendlyBattleInfo");

        List<Dropdown.OptionData> dropdowns = new List<Dropdown.OptionData>();
        dropdowns.Add(new Dropdown.OptionData(StringUtility.GetLocalizedString("siege"), null));
        dropdowns.Add(new Dropdown.OptionData(StringUtility.GetLocalizedString("domination"), null));
        dropdowns.Add(new Dropdown.OptionData(StringUtility.GetLocalizedString("conquest"), null));

        // Options are cleared first so repeated calls do not stack duplicates. Their order must
        // match the offset-by-one mapping to GameMode in StartFriendlyBattle.
        mapSelection.ClearOptions();
        mapSelection.AddOptions(dropdowns);

        fightButtonTF.text = StringUtility.GetLocalizedString("clan_friendlyFightButton");
    }

    public void OnFightButtonPressed()
    {
        StartFriendlyBattle();
    }

    private void StartFriendlyBattle()
    {
        // The dropdown index is offset by one, so the first option, index 0, maps to the GameMode
        // with value 1. The name of that enum member is what gets sent.
        string selectedMap = ((GameMode)(SelectedIndex + 1)).ToString();

        BackendManager.Instance.ClanRequestFriendlyBattle(selectedMap,
        (string battleId, GameMode mode) =>
        {
            gameObject.SetActive(false);
            GameManager.Instance.StartFriendlyBattle(battleId, mode, true);

        }, (string battleId) =>
        {
            HandleError(battleId);
        });
    }

    private void HandleError(string returnedBattleId)
    {
        if (returnedBattleId != null)
        {
            // A successful cancel calls StartFriendlyBattle again with the same dropdown
            // selection; a failed cancel or the error callback does nothing further.
            BackendManager.Instance.ClanCancelFriendlyBattleRquest(returnedBattleId, (bool wasSuccessfull) =>
            {
                if (wasSuccessfull)
                {
                    StartFriendlyBattle();
                }
            }, () =>
            {

            });
        }

        // The popup hides at once, before the cancel result arrives, so any retry runs with the
        // popup already hidden.
        gameObject.SetActive(false);
    }
}
