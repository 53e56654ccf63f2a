/*
 * Shows one news or mail entry by copying its title, body and time into text fields. It keeps the
 * message in a protected field so subclasses can use it after Initialise.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewsEntryHandler : MonoBehaviour
{
    [SerializeField] protected Text headerTF;
    [SerializeField] protected Text bodyTF;
    [SerializeField] protected Text timeTF;

    protected ITitledMessage TitledMessage;

    /// <summary>
    /// Virtual so specialised entries can add their own setup on top of the text fields.
    /// </summary>
    public virtual void Initialise(ITitledMessage news)
    {
        Setup(news.GetTitle(), news.GetMessageContent(), news.GetTime());
        TitledMessage = news;
    }

    private void Setup(string title, string msg, string time)
    {
        // Each text field is optional in a prefab, so a missing one is skipped.
        if (headerTF != null)
        {
            headerTF.text = title;
        }

        if (bodyTF != null)
        {
            bodyTF.text = msg;
        }

        if (timeTF != null)
        {
            timeTF.text = time;
        }
    }
}
