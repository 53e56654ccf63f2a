/*
 * Shows a localized tutorial overlay message and finishes at once, without waiting for the player
 * to read it.
 */
using UnityEngine;

public class TMA_ShowOverlayMessage : TutorialMatchActionBase
{
    public string MessageId_s { get; set; }

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        base.Initialize(controller, mapping);

        MessageId_s = mapping.GetStringAt(0);
    }

    public override void Activate()
    {
        base.Activate();

        // Element 0 is a localization key, resolved to text before it is displayed.
        string localizedText = StringUtility.GetLocalizedString(MessageId_s);
        Controller.TutorialUIHandler.ShowTutorialOverlayMessage(localizedText);

        MarkActionAsFinished();
    }


}
