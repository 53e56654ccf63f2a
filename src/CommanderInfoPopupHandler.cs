/*
 * Shows a popup with a commander's details. Initialise activates the popup and fills the commander
 * and hero unit cards. It also sets the localized name, description and ability text from keys
 * built on the commander's uniqueID, and shows or hides the change button. Tapping the hero unit
 * card opens a unit info popup, which closes through CloseUnitInfo. OnButtonPressed is keyed by a
 * command string: "select" passes the stored commander's uniqueID to the stored callback, and both
 * "select" and "close" hide the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommanderInfoPopupHandler : MonoBehaviour
{
    [SerializeField]
    private CardHandler commanderDisplay;
    [SerializeField]
    private CardHandler heroUnitDisplay;
    [SerializeField]
    private Text commanderNameTF;
    [SerializeField]
    private Text commanderDescTF;
    [SerializeField]
    private Text commanderAbilityDescTF;
    [SerializeField]
    private Button changeButton;
    [SerializeField]
    private CardInfoPopupHandler cardInfoDisplay;

    private CommanderData commander;
    private System.Action<string> callback;

    public void Initialise(CommanderData commander, System.Action<string> callback, bool bCanChange = true)
    {
        gameObject.SetActive(true);
        this.commander = commander;
        this.callback = callback;

        commanderDisplay.Initialise(commander, null);

        // The hero unit is looked up by heroUnitInstanceID, and the dictionary indexer throws if
        // that key is missing.
        heroUnitDisplay.Initialise(GlobalAppData.instance.unitsDictionary[commander.heroUnitInstanceID], ShowUnitInfo);
        commanderNameTF.text = StringUtility.GetLocalizedString(commander.uniqueID + "_name");
        commanderDescTF.text = StringUtility.GetLocalizedString(commander.uniqueID + "_desc");
        commanderAbilityDescTF.text = StringUtility.GetLocalizedString("energyMechanic_desc_" + commander.uniqueID);
        changeButton.gameObject.SetActive(bCanChange);
    }

    private void ShowUnitInfo(unitData unit, int index)
    {
        cardInfoDisplay.gameObject.SetActive(true);
        cardInfoDisplay.Initialise(unit, CloseUnitInfo, true);
    }

    /// <summary>
    /// The id parameter is unused; the method only has to fit the string callback handed to
    /// cardInfoDisplay.
    /// </summary>
    private void CloseUnitInfo(string id)
    {
        cardInfoDisplay.gameObject.SetActive(false);
    }

    public void OnButtonPressed(string cmd)
    {
        // Any other command string leaves the popup open and does not call the callback.
        switch (cmd)
        {
            case ("select"):
                if (callback != null)
                {
                    callback(commander.uniqueID);
                }
                gameObject.SetActive(false);
                break;
            case ("close"):
                gameObject.SetActive(false);
                break;

        }
    }

}
