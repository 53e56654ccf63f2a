/// <summary>
/// A message whose title, content and time are each returned as a string.
/// </summary>
public interface ITitledMessage
{
    string GetTitle();
    string GetMessageContent();
    string GetTime();
}
