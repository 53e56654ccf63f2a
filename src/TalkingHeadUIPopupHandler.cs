/*
 * Shows a one-message dialogue popup for a localization key and runs an optional callback when it
 * closes. While the text is still animating, ClosePopup finishes the animation, and the next call
 * closes the popup.
 */
using UnityEngine;

public class TalkingHeadUIPopupHandler : MonoBehaviour 
{
  #region VARIABLES
  [SerializeField] TutorialDialogueBoxHandler dialogueBox;
  [SerializeField] string textID;
  [SerializeField] GameObject closeVolume;
  System.Action callback;

  #endregion

  #region POPUP LOGIC
  public void Initialise(string textID, System.Action callback)
  {
    this.textID = textID;
    // The close area is shown only when a callback is given.
    closeVolume.SetActive(callback != null);
    this.callback = callback;
    this.gameObject.SetActive(true);
    
    if (dialogueBox != null)
    {
      dialogueBox.SetupForSingleMessage(GetLocalisedText());
    }
  }

  string GetLocalisedText()
  {
    if (!string.IsNullOrEmpty(textID))
    {
      return StringUtility.GetLocalizedString(textID);
    }
    else
    {
      Debug.LogWarning(" NO VALID LOCALISATION ASSIGNED TO TALKING HEAD POPUP");
      return string.Empty;
    }
  }

  /// <summary>
  /// bForce closes at once and skips the animation check.
  /// </summary>
  public void ClosePopup(bool bForce = false)
  {
    if (bForce || dialogueBox.IsFinished)
    {
      if (callback != null)
      {
        callback();
      }

      this.gameObject.SetActive(false);
    }
    else
    {
      dialogueBox.SkipTextAnimation();
    }
  }
  #endregion
}
