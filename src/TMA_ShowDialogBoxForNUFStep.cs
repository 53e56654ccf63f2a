/*
 * Shows a localized tutorial dialog and finishes only when the dialog handler reports that the
 * current message has finished. Activate subscribes HandleDialogFinished before showing the text.
 * The handler unsubscribes itself before marking the action finished, so it completes only once.
 * Subclasses change how the text is shown by overriding ShowTextInDialogBox.
 */
using UnityEngine;


public class TMA_ShowDialogBoxForNUFStep : TutorialMatchActionBase
{
    protected ContentHorizontalPosition HeadPos;
    protected DialogBoxPosition DialogPos;

    public string DialogId_s { get; set; }
    public int HeadPos_i { get; set; }
    public int DialogPos_i { get; set; }
    public bool CloseAfterRead_b { get; set; }

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        base.Initialize(controller, mapping);

        DialogId_s = mapping.Elements[0].String;

        HeadPos_i = mapping.GetIntAt(1);
        // Integers from the step data are cast straight to the position enums; the fields HeadPos
        // and DialogPos, not the raw integers, go into the dialog config.
        HeadPos = (ContentHorizontalPosition)HeadPos_i;

        DialogPos_i = mapping.GetIntAt(2);
        DialogPos = (DialogBoxPosition)DialogPos_i;

        CloseAfterRead_b = mapping.GetBoolAt(3);
    }

    public override void Activate()
    {
        string msg = StringUtility.GetLocalizedString(DialogId_s);
        DialogUIHandler.Instance.OnCurrentDialogMessageFinished += HandleDialogFinished;
        ShowTextInDialogBox(msg);
    }

    protected virtual void ShowTextInDialogBox(string msg) {
        DialogBoxContentConfig dialog = DialogBoxContentConfig.CreateConfig(msg, TalkingHeadType.InstructorBot, HeadPos, DialogPos, CloseAfterRead_b, true);
        DialogUIHandler.Instance.ShowDialogBox(dialog);
    }

    protected void HandleDialogFinished() {
        DialogUIHandler.Instance.OnCurrentDialogMessageFinished -= HandleDialogFinished;
        MarkActionAsFinished();
    }
    
}
