using System.Collections.Generic;

/// <summary>
/// A dialog box shown by DialogUIHandler. A message appended while the current one is still being
/// read waits its turn; once read, the next one shows. Each read message is reported to
/// DialogUIHandler.ProcessNextStep, and WasLastMessage tells it whether that message closes the
/// dialog.
/// </summary>
public class DialogBoxUIElementHandler : DialogBoxElementBase
{
    private readonly Queue<DialogBoxContentConfig> queuedMessages = new Queue<DialogBoxContentConfig>();
    private bool currentMessageRead;

    public bool WasLastMessage { get; private set; }

    public void AppendNewMessage(DialogBoxContentConfig config)
    {
        if (Config == null || currentMessageRead)
        {
            ShowMessage(config);
        }
        else
        {
            queuedMessages.Enqueue(config);
        }
    }

    private void ShowMessage(DialogBoxContentConfig config)
    {
        currentMessageRead = false;
        Setup(config);
    }

    protected override void OnMessageRead()
    {
        if (currentMessageRead)
        {
            return;
        }
        currentMessageRead = true;
        WasLastMessage = Config.IsLastMsg && queuedMessages.Count == 0;

        DialogUIHandler.Instance.ProcessNextStep(this);

        if (!WasLastMessage && currentMessageRead && queuedMessages.Count > 0)
        {
            ShowMessage(queuedMessages.Dequeue());
        }
    }
}
