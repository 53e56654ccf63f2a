/*
 * Shows the local player's name and trophies at once, then fills the clan name and emblem when the
 * clan request answers through ClanDataCallback.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileInfoHandler : MonoBehaviour
{
    [SerializeField]
    Text nameTF;
    [SerializeField]
    Text clanNameTF;    
    [SerializeField]
    Image clanEmblemHolder; 
    [SerializeField]
    Text trophiesCountTF;
    [SerializeField]
    Sprite defaultClanSprite;

    public void Initialise()
    {
        ProfileData profile = GlobalAppData.instance.playerProfile;
        nameTF.text = profile.username;
        trophiesCountTF.text = profile.trophies.ToString();
        GlobalAppData.instance.RequestPlayerClanInfo(ClanDataCallback);
    }

    void ClanDataCallback(ClanData data)
    {
        // Null data or an empty clan name counts as no clan and shows a localized caption with the
        // inspector's default sprite. Otherwise emblemID indexes ClanBadges directly, and each
        // field is written only if assigned.
        if(data == null || string.IsNullOrEmpty(data.clanName))
        {
            clanNameTF.text = StringUtility.GetLocalizedString("ingame_noClan");
            clanEmblemHolder.sprite = defaultClanSprite;
        }
        else
        {
            if (clanNameTF != null)
            {
                clanNameTF.text = data.clanName;
            }            
            if (clanEmblemHolder != null)
            {
                clanEmblemHolder.sprite = GlobalAppData.instance.ClanBadges[data.emblemID];
            }
        }
    }
}
