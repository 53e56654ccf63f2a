/*
 * Fills a commander card from CommanderData. An inactive commander hides the card and stops early;
 * otherwise the card shows the unit icon in either a locked or an unlocked look. The locked look
 * adds an overlay with localized unlock text, disables the select button and swaps the glow
 * images.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommanderCardHandler : CardHandler
{
    [SerializeField]
    private GameObject lockedOverlay;
    [SerializeField]
    private Button selectButton;

    [SerializeField]
    private Image ImgGlowActivated;
    [SerializeField]
    private Image ImgGlowDeactivated;

    public void Initialise(CommanderData data, System.Action<string> callback, bool isLocked)
    {
        commander = data;
        // Returns before the callback or any visuals are set, so a hidden card keeps its earlier
        // callback and icon.
        if (!commander.bActive)
        {
            gameObject.SetActive(false);
            return;
        }
        commanderCallback = callback;

        iconHolder.gameObject.SetActive(true);
        iconHolder.sprite = GlobalAppData.instance.GetUnitIcon(data.uniqueID, false);
        if (isLocked)
        {
            lockedOverlay.SetActive(true);
            string lockedDisplayText = StringUtility.GetLocalizedString(data.lockedDisplayText);
            // The localized text is a format string, and the arena number is zero-padded to two
            // digits, so arena 3 reads "03".
            lockedDisplayText = string.Format(lockedDisplayText, data.arenaToUnlock.ToString("00"));
            arenaLockTF.text = lockedDisplayText;
            selectButton.interactable = false;

            ImgGlowActivated.gameObject.SetActive(false);
            ImgGlowDeactivated.gameObject.SetActive(true);
        }
        else
        {
            ImgGlowActivated.gameObject.SetActive(true);
            ImgGlowDeactivated.gameObject.SetActive(false);
        }
        // The inactive case returned early, so bActive is true here and this always shows the
        // card.
        gameObject.SetActive(commander.bActive);
    }
}
