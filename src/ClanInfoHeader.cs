/*
 * Shows a clan's name, trophies, badge and a localized friendly-battle label in a header, and
 * keeps that clan and an edit callback so a click can open the detailed clan popup with them.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class ClanInfoHeader : MonoBehaviour
{
    [SerializeField]
    private Text clanNameTF;

    [SerializeField]
    private Text clanTrophiesTF;

    [SerializeField]
    private Image clanEmblem;

    [SerializeField]
    private ClanInfoPopup clanInfo;

    [SerializeField]
    private Text friendlyBattleTF;

    private ClanData data;
    private Action<bool> editClanCallback;

    public void Initialise(ClanData data, Action<bool> editClanCallback)
    {
        this.data = data;
        this.editClanCallback = editClanCallback;

        // With null data the labels keep their previous text, but the null is still stored, so
        // ShowClanInfo then does nothing.
        if (data != null)
        {
            clanNameTF.text = data.clanName;
            clanTrophiesTF.text = data.trophies.ToString();
            friendlyBattleTF.text = StringUtility.GetLocalizedString("clan_friendlyBattle");
            clanEmblem.sprite = GlobalAppData.instance.ClanBadges[data.emblemID];

        }
    }

    /// <summary>
    /// Opens the popup with whatever data was last passed to Initialise; does nothing if that was null.
    /// </summary>
    public void ShowClanInfo()
    {
        if (data == null)
        {
            return;
        }
        clanInfo.Initialise(data, editClanCallback);
    }
}
