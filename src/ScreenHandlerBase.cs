/*
 * Base class for screens that holds the screen index and a talking-head popup and runs the
 * conditional tutorial flow. CheckForConditionalTutorial asks the backend for a tutorial and keeps
 * a blocking overlay up until ConditionalTutorialCallback answers. A tutorial found becomes
 * currentConditionalTutorial, shown as a popup with its footer animation while the footer is
 * locked. Pressing its matching button leads to CompleteConditionalTutorial, which records it on
 * the backend, clears it and unlocks the footer.
 */
using UnityEngine;

public class ScreenHandlerBase : MonoBehaviour
{
	[SerializeField] private int index;
	[SerializeField] private TalkingHeadUIPopupHandler talkingHeadPopup;

	protected ConditionalTutorialData currentConditionalTutorial;

	public virtual void Initialise()
	{

	}

	public virtual void OnScreenActivate()
	{

	}

	protected void CheckForConditionalTutorial(string conditionalID)
	{
		BackendManager backendManager = GlobalAppData.instance.GetBackendManager();
		// With no backend manager no tutorial is requested and the overlay is left untouched.
		if (backendManager != null)
		{
			UIManager.instance.ToggleScreenOverlay(true);
			backendManager.GetConditionalTutorial(conditionalID, string.Empty, ConditionalTutorialCallback);
		}
	}

	private void ConditionalTutorialCallback(ConditionalTutorialData data)
	{
		if (data != null)
		{
			// display popup and/or footer animation
			currentConditionalTutorial = data;
			ShowTalkingHeadPopup(data.stringID, null);
			UIManager.instance.ToggleTutorialAnimForID(data.uniqueID, true);
			UIManager.instance.SetFooterInteractableState(false);
		}
		else
		{
			CompleteConditionalTutorial();
		}
		UIManager.instance.ToggleScreenOverlay(false);
	}

	public void ExternalConditionalButtonCheck(string cmd)
	{
		if (currentConditionalTutorial == null)
			return;

		string externalButton = currentConditionalTutorial.buttonID;
		if (string.Compare(externalButton, cmd) == 0)
		{
			CompleteConditionalTutorial();
		}
	}

	/// <summary>
	/// Reads currentConditionalTutorial without a null check, so a tutorial must be current; one
	/// with no button ID accepts any button.
	/// </summary>
	protected bool ConditionalTutorialButtonCheck(string buttonPressed)
	{
		string externalButton = currentConditionalTutorial.buttonID;
		if (!string.IsNullOrEmpty(externalButton))
		{
			if (string.Compare(buttonPressed, externalButton) == 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		return true;
	}

	protected void CompleteConditionalTutorial(string buttonPressed)
	{
		if (currentConditionalTutorial != null)
		{
			string externalButton = currentConditionalTutorial.buttonID;
			if (!string.IsNullOrEmpty(externalButton))
			{
				if (string.Compare(externalButton, buttonPressed) == 0)
				{
					UIManager.instance.ToggleTutorialAnimForID(currentConditionalTutorial.uniqueID, false);
					CompleteConditionalTutorial();
				}
			}
		}
	}

	/// <summary>
	/// The footer is unlocked even with no current tutorial or no backend; without a backend the
	/// tutorial stays current.
	/// </summary>
	protected void CompleteConditionalTutorial()
	{
		if (currentConditionalTutorial != null)
		{
			BackendManager backendManager = GlobalAppData.instance.GetBackendManager();
			if (backendManager != null)
			{
				backendManager.UpdateConditionalTutorial(currentConditionalTutorial.uniqueID, true);
				// close popup if needed
				talkingHeadPopup.ClosePopup(true);
				UIManager.instance.ToggleTutorialAnimForID(currentConditionalTutorial.uniqueID, false);
				currentConditionalTutorial = null;
			}
		}
		UIManager.instance.SetFooterInteractableState(true);
	}

	protected void ShowTalkingHeadPopup(string textID, System.Action callback)
	{
		talkingHeadPopup.Initialise(textID, callback);
	}

	protected void CloseTalkingHeadPopup()
	{
		talkingHeadPopup.ClosePopup(true);
	}

	public int Index
	{
		get { return index; }
	}
}
