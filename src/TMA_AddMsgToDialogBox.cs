/// <summary>
/// Dialog action that queues its message as the next step message instead of opening a new dialog
/// box, and keeps the base class's finish-on-read handling.
/// </summary>
public class TMA_AddMsgToDialogBox : TMA_ShowDialogBoxForNUFStep
{
    protected override void ShowTextInDialogBox(string msg) {
        DialogBoxContentConfig dialog = DialogBoxContentConfig.CreateConfig(msg, TalkingHeadType.InstructorBot, HeadPos, DialogPos, CloseAfterRead_b, true);
        DialogUIHandler.Instance.AddNextStepMsg(dialog);
    }
    
}
