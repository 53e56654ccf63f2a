/// <summary>
/// One message of a dialog box, with its talking head and where head and box stand.
/// </summary>
public class DialogBoxContentConfig
{
    public string Message { get; set; }
    public TalkingHeadType HeadType { get; set; }
    public ContentHorizontalPosition HeadPosition { get; set; }
    public DialogBoxPosition DialogPosition { get; set; }

    /// <summary>
    /// The dialog closes after this message is read.
    /// </summary>
    public bool IsLastMsg { get; set; }
    public bool ShowTapInfo { get; set; }

    public static DialogBoxContentConfig CreateConfig(string message, TalkingHeadType headType, ContentHorizontalPosition headPosition,
        DialogBoxPosition dialogPosition, bool closeAfterRead, bool showTapInfo)
    {
        return new DialogBoxContentConfig()
        {
            Message = message,
            HeadType = headType,
            HeadPosition = headPosition,
            DialogPosition = dialogPosition,
            IsLastMsg = closeAfterRead,
            ShowTapInfo = showTapInfo
        };
    }
}
