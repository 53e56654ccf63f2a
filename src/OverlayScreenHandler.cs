 /*
  * Shows in-match overlays in response to Level events. These are a waiting-for-players panel with
  * a dark background, a reconnect view, and the game-over menu with its match-over summary, which
  * appears after the camera's zoom-out finishes. Start subscribes to Level's events, applies the
  * current game state once so the overlay matches a state reached before Start, and fills the
  * localized texts. Overtime and energy increases fire triggers on one shared animator.
  */
 using UnityEngine;
using UnityEngine.UI;

public class OverlayScreenHandler : MonoBehaviour
{
    public GameObject DarkBackground;
    public GameObject GameOverMenu;
    public GameObject WaitingForPlayerMenu;
    public GameObject ReconnectView;

    public MatchOverUIHandler MatchOverHandler;

    public Animator NotEnoughEnergyAnimator;
	public Animator OverTimeAnimator;
	[SerializeField] private Text arenaTF;
    [SerializeField] private Text okTF;
    [SerializeField] private Text waitingForPlayerTF;
    [SerializeField] private Text overTimeTF;
    [SerializeField] private Text overTime2TF;
    [SerializeField] private Text notEnoughTF;
    [SerializeField] private Text connectionIssueTF;

    public float OvertimeDisplayTime = 3f;

    private void Start()
    {
        Level.Instance.OnNotEnoughEnegry += ShowNotEnoughEnergy;
        Level.Instance.OnGameStateChanged += ActivateGameStateMenu;
        Level.Instance.OnOvertimeBegan += OvertimeStarted;
        Level.Instance.OnEnergyIncrease += EnergyIncreaseVis;

        ActivateGameStateMenu(Level.Instance.CurrentGameState);
        localise();
    }
    #region localisation
    private void localise()
    {
        okTF.text = StringUtility.GetLocalizedString("ingame_ok");
        waitingForPlayerTF.text = StringUtility.GetLocalizedString("ingame_waitingForPlayer");
        overTimeTF.text = StringUtility.GetLocalizedString("ingame_overTime");
        overTime2TF.text = StringUtility.GetLocalizedString("ingame_nextPointWins");
        notEnoughTF.text = StringUtility.GetLocalizedString("ingame_notEnoughEnergy");
        connectionIssueTF.text = StringUtility.GetLocalizedString("ingame_connectionIssue");
    }
    #endregion
    public void ShowNotEnoughEnergy()
    {
        NotEnoughEnergyAnimator.SetTrigger("Show");
    }

    /// <summary>
    /// All four overlays are turned off first, so each state shows only its own views; unlisted
    /// states leave everything hidden.
    /// </summary>
    private void ActivateGameStateMenu(GameState newState)
    {
        WaitingForPlayerMenu.SetActive(false);
        GameOverMenu.SetActive(false);
        DarkBackground.SetActive(false);
        ReconnectView.SetActive(false);

        switch (newState)
        {
            case GameState.WaitingForPlayers:
                WaitingForPlayerMenu.SetActive(true);
                DarkBackground.SetActive(true);
                break;
            case GameState.Reconnect:
                ReconnectView.SetActive(true);
                break;
            case GameState.Over:
                // The game-over UI waits for the camera zoom-out; ShowGameOverUI removes this
                // subscription, so it shows once per subscription.
                InGameCameraController.Instance.OnZoomOutAnimationFinished += ShowGameOverUI;
                break;
        }
    }

    private void ShowGameOverUI()
    {
		InGameCameraController.Instance.OnZoomOutAnimationFinished -= ShowGameOverUI;
		GameOverMenu.SetActive(true);

        // Setup fills the summary before its object is activated, so it first appears already
        // populated.
        MatchOverHandler.Setup();
        MatchOverHandler.gameObject.SetActive(true);
       
        DarkBackground.SetActive(true);
    }
	
	private void OvertimeStarted() 
	{
		// Overtime and energy increases share OverTimeAnimator and differ only by trigger name.
		OverTimeAnimator.SetTrigger("overtime");		
	}

	private void EnergyIncreaseVis()
	{
		OverTimeAnimator.SetTrigger("energy");
	}
}
