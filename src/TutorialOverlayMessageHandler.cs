/*
 * Sets the message text, then fires the animator's "Play" trigger to show it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialOverlayMessageHandler : MonoBehaviour {

    public Text TxtMsgContent;

    public Animator Animator;

    public void SetupAndShow(string msg)
    {
        TxtMsgContent.text = msg;
        Animator.SetTrigger("Play");
    }
}
