/*
 * Sets up the shared dialog box for one tutorial message at a set UI position, with the
 * InstructorBot head on the left, marked as the last message, and with an empty tap-to-continue
 * text.
 */
using UnityEngine;

public class TutorialDialogueBoxHandler : DialogBoxElementBase {

    public void SetupForSingleMessage(string msg)
    {
        DialogBoxContentConfig sVariant = new DialogBoxContentConfig()
        {
            Message = msg,
            DialogPosition = DialogBoxPosition.SpecifiedUIPos,
            HeadPosition = ContentHorizontalPosition.Left,
            HeadType = TalkingHeadType.InstructorBot,
            IsLastMsg = true,
            ShowTapInfo = true
        };

        Setup(sVariant);
    }

    protected override string GetTabToContinueLocalizedText()
    {
        return string.Empty;
    }

    /// <summary>
    /// A tap while the text is still animating skips to the full text, and the handler then
    /// unsubscribes itself either way.
    /// </summary>
    protected override void HandleTouch()
    {
        if (!IsFinished)
        {
            SkipTextAnimation();
        }

        OnScreenClick -= HandleTouch;
    }
}
