/*
 * Builds the end-of-match screen from GameManager and Level state. It picks the header and the win
 * or lose labels from the match result, and sets the winner backgrounds, the battle-point animator
 * values, the names, the trophy change and the clan info for both sides. If the trophy change is
 * already calculated, it is shown at once. Otherwise it is shown when GameManager raises
 * OnPlayerTrophiesAdjusted, which ShowTrophyChange subscribes to and then leaves. ReturnToMenu
 * leaves the room and then switches scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MatchOverUIHandler : MonoBehaviour
{
	public Animator LocalPlayerAnim;
	public Animator OtherPlayerAnim;

	public GameObject GOBackgroundWinPlayer;
	public GameObject GOBackgroundWinEnemy;

	public Text GameOverHeaderTF;
	public Text ResultLocalPlayerTF;
	public Text ResultOtherPlayerTF;

	public Text LocalPlayerNameTF;
	public Text OtherPlayerNameTF;

	public Text TxtPlayerClanName;
	public Text TxtEnemyClanName;

	public Image ImgPlayerClanEmblem;
	public Image ImgEnemyClanEmblem;

	public Text TxtEarnedMedals;
	public GameObject GrpEarnedTrophies;

	public void Setup()
	{		
		Player _localPlayer = Level.Instance.GetPlayerForSlot(GameManager.Instance.PlayerFaction);
		Player _enemy = Level.Instance.GetPlayerForSlot(Player.GetEnemySlotForSlot(GameManager.Instance.PlayerFaction));

		MatchResultType matchResult = GameManager.Instance.LastMatchResult.Result;

        string _localWinString = StringUtility.GetLocalizedString("ingame_winner");
        string _localLoseString = StringUtility.GetLocalizedString("ingame_lost");

        // Draw, Broken and any unlisted result keep this draw header and empty result labels, with
        // both backgrounds hidden.
        string gameOverHeader = StringUtility.GetLocalizedString("ingame_draw");
		string localWinTF = string.Empty;
		string localLoseTF = string.Empty;

		bool showLocalPlayerBg = false;
		bool showEnemyBg = false;

		switch (matchResult)
		{
			// An enemy leaving counts as a local win: the labels and background match Win, and
			// only the header differs.
			case MatchResultType.EnemyLeftMatch:
                gameOverHeader = StringUtility.GetLocalizedString("ingame_playerLeft");
                localWinTF = _localWinString;
				localLoseTF = _localLoseString;
				showLocalPlayerBg = true;
				showEnemyBg = false;
				break;
			case MatchResultType.Win:
                gameOverHeader = StringUtility.GetLocalizedString("ingame_victory");
                localWinTF = _localWinString;
				localLoseTF = _localLoseString;
				showLocalPlayerBg = true;
				showEnemyBg = false;
				break;
			// On a loss the two strings swap, so the local player's label reads the "lost" text
			// and the enemy's reads the "winner" text.
			case MatchResultType.Lose:
                gameOverHeader = StringUtility.GetLocalizedString("ingame_defeat");
                localWinTF = _localLoseString;
				localLoseTF = _localWinString;
				showLocalPlayerBg = false;
				showEnemyBg = true;
				break;
			case MatchResultType.Draw:
			case MatchResultType.Broken:
				break;

			default:
				break;
		}

		GameOverHeaderTF.text = gameOverHeader;
		ResultLocalPlayerTF.text = localWinTF;
		ResultOtherPlayerTF.text = localLoseTF;

		GOBackgroundWinPlayer.SetActive(showLocalPlayerBg);
		GOBackgroundWinEnemy.SetActive(showEnemyBg);


		// Both animators get the same "BattlePointsAmount" integer parameter, each taken from its
		// own player's battle points.
		LocalPlayerAnim.SetInteger("BattlePointsAmount", _localPlayer.BattlePointsCount);
		OtherPlayerAnim.SetInteger("BattlePointsAmount", _enemy.BattlePointsCount);

        string _defaultName = StringUtility.GetLocalizedString("ui_match_defaultName");
        // A null or empty local user name falls back to the localized default; the enemy name is
        // used exactly as given.
        LocalPlayerNameTF.text = string.IsNullOrEmpty(GameManager.Instance.LocalPlayerUserName) ? _defaultName : GameManager.Instance.LocalPlayerUserName;
        OtherPlayerNameTF.text = GameManager.Instance.CurrentMatchConfig.EnemyInfo.Name;

		// If the trophy result is not ready yet, the trophy group stays hidden until GameManager
		// reports the adjusted value.
		if(GameManager.Instance.LastMatchResult.CalculatedPlayerTrophyChange)
        {
            ShowTrophyChange(GameManager.Instance.LastMatchResult.AdjustedPlayerTrophies);
        }
		else
        {
            GrpEarnedTrophies.SetActive (false);
			GameManager.Instance.OnPlayerTrophiesAdjusted += ShowTrophyChange;
        }


        // Local clan info always goes to the Player1 widgets and the enemy's to Player2, whichever
        // faction slot the local player holds.
        ShowClanInfoForPlayer(GlobalAppData.instance.PlayerClanInfo, PlayerSlot.Player1);
        ShowClanInfoForPlayer(GameManager.Instance.CurrentMatchConfig.EnemyInfo.ClanInfo, PlayerSlot.Player2);
	}

	/// <summary>
	/// Unsubscribing first does nothing when this is called straight from Setup, and it stops
	/// repeat calls when the event invokes it.
	/// </summary>
	public void ShowTrophyChange(int earnedTrophies)
	{
		GameManager.Instance.OnPlayerTrophiesAdjusted -= ShowTrophyChange;
		GrpEarnedTrophies.SetActive (true);
		
		TxtEarnedMedals.text = GetTrophyChange(earnedTrophies);
	}

	/// <summary>
	/// Gives an explicit sign: 5 becomes "+5", -3 becomes "-3" through ToString, and 0 becomes "0".
	/// </summary>
	private string GetTrophyChange(int earnedTrophies)
	{
		if (earnedTrophies > 0)
			return string.Format("+{0}", earnedTrophies);
		if (earnedTrophies < 0)
			return earnedTrophies.ToString();
		return "0";
	}

	/// <summary>
	/// Starts from the "no clan" text and badge id -1. A clan with a non-empty name supplies its
	/// name and emblem id, and the emblem is shown only when that id is not -1. Player2 selects the
	/// enemy widgets; every other slot uses the player widgets.
	/// </summary>
	private void ShowClanInfoForPlayer(ClanInfo clanInfo, PlayerSlot slot)
	{
        string clanName = StringUtility.GetLocalizedString("ingame_noClan");
		int clanBadgeId = -1;
        bool bHasBadge = false;

		if (clanInfo != null && !string.IsNullOrEmpty(clanInfo.ClanName))
		{
			clanName = clanInfo.ClanName;
            clanBadgeId = clanInfo.ClanEmblemId;
            bHasBadge = clanBadgeId != -1;
		}

		Text clanNameText = TxtPlayerClanName;
		Image clanEmblemImg = ImgPlayerClanEmblem;

		if (slot == PlayerSlot.Player2)
		{
			clanNameText = TxtEnemyClanName;
			clanEmblemImg = ImgEnemyClanEmblem;
		}


		clanNameText.text = clanName;
		clanEmblemImg.gameObject.SetActive(bHasBadge);
        
        if(bHasBadge)
        {
            // The emblem id is used directly as an index into GlobalAppData's ClanBadges.
            clanEmblemImg.sprite = GlobalAppData.instance.ClanBadges[clanBadgeId];
        }
	}

    /// <summary>
    /// Leaves the room before loading the return scene.
    /// </summary>
    public void ReturnToMenu()
    {
        GameManager.Instance.LeaveRoom();
        GameManager.Instance.GoToReturnFromMatchScene();
    }
}
