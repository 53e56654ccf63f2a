/*
 * Fills the intro screen's three text fields, plays the "Show" animation and raises
 * OnAnimationFinished when the animator's AnimatorFinished behaviour reports a state entry. Call
 * Setup before that state is reached, because Setup subscribes the handler and the handler
 * unsubscribes itself after its first call.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchIntroScreenHandler : MonoBehaviour
{
	public Animator Animator;

	public Text TxtLocalPlayerName;
	public Text TxtOtherPlayerName;
	public Text TxtArenaName;

	public static MatchIntroScreenHandler Instance;

	public event System.Action OnAnimationFinished;

	private void Awake()
	{
		Instance = this;
	}

	public void Setup(string localPlName, string otherPlName, string arenaName)
	{
		TxtLocalPlayerName.text = localPlName;
		TxtOtherPlayerName.text = otherPlName;
		TxtArenaName.text = arenaName;

		Animator.GetBehaviour<AnimatorFinished>().OnStateEntered += HandleAnimationFinished;
	}

	private void HandleAnimationFinished()
	{
		Animator.GetBehaviour<AnimatorFinished>().OnStateEntered -= HandleAnimationFinished;

		OnAnimationFinished();
	}

	public void StartAnimation()
    {
        Animator.SetTrigger("Show");
    }
}
