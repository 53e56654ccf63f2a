/*
 * A tutorial stage that, when first activated, shows its localized message, stops a scroller and
 * dims a button; it restores the scroller and button whenever it is disabled.
 */
using UnityEngine;

public class TutorialStageHandler : MonoBehaviour {

    public string buttonID;

    [SerializeField] private string textID;
    [SerializeField] private TutorialDialogueBoxHandler textBox;
    [SerializeField] private ScrollRectEx scrollerToBlock;
    [SerializeField] private CanvasGroup buttonToAlpha;

    /// <summary>
    /// Awake runs once per object, so showing the stage again later does not block the scroller or
    /// dim the button again.
    /// </summary>
    private void Awake()
    {
        if (textBox != null)
        {
            textBox.SetupForSingleMessage(StringUtility.GetLocalizedString(textID));
        }

        if (scrollerToBlock != null)
        {
            scrollerToBlock.enabled = false;
        }

        if (buttonToAlpha != null)
        {
            buttonToAlpha.alpha = 0.2f;
        }
    }

    private void OnDisable()
    {
        if (scrollerToBlock != null)
        {
            scrollerToBlock.enabled = true;
        }

        if (buttonToAlpha != null)
        {
            buttonToAlpha.alpha = 1f;
        }
    }
}
