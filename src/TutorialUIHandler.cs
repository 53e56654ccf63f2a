/*
 * Stores the most recently awakened instance statically, so overlay messages can be shown from
 * anywhere.
 */
using UnityEngine;

public class TutorialUIHandler : MonoBehaviour
{
    public TutorialOverlayMessageHandler OverlayMessageHandler;

    public static TutorialUIHandler Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void ShowTutorialOverlayMessage(string msg)
    {
        OverlayMessageHandler.SetupAndShow(msg);
    }
}
