/*
 * Fills one leaderboard row with a player's position, name, trophies and, when the row has those
 * fields, level and profile picture. It keeps the entry so a click can open that player's profile.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardDisplayHandler : MonoBehaviour
{
    [SerializeField] private Text positionTF;
    [SerializeField] private Text usernameTF;
    [SerializeField] private Text trophyTF;
    [SerializeField] private Text playerLevelTF;
    [SerializeField] private Image playerProfilePic;

    private LadderEntry HandledEntry;

    public void Initialise(LadderEntry info, IClosablePopup popupHandler)
    {
        positionTF.text = info.position.ToString();
        usernameTF.text = info.username;
        trophyTF.text = info.trophies.ToString();

        // Level and picture fields are optional in the row prefab, so each is checked before use.
        if(playerLevelTF != null)
        {
            playerLevelTF.text = info.GetLevel().ToString();
        }

		if (playerProfilePic != null)
		{
            playerProfilePic.sprite = info.profilePicture;
		}

		HandledEntry = info;
    }

    public void OnElementClicked()
    {
		// Opens the profile by the stored player id; an empty callback is passed, so nothing
		// happens afterwards.
		UIManager.instance.GetAndShowPlayerProfileForId(HandledEntry.playerId, () => { });
    }
}
