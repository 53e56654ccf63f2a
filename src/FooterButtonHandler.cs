/*
 * Sets the same bool parameter on every listed animator and shows or hides the optional highlight,
 * so a footer button's visuals match its active state.
 */
using UnityEngine;

public class FooterButtonHandler : MonoBehaviour
{
    [SerializeField]
    Animator[] animations;
    [SerializeField]
    string animName;
    [SerializeField]
    private GameObject highlight;

    public void SetAnimator(bool bActive)
    {
        foreach(Animator animation in animations)
        {
            animation.SetBool(animName, bActive);
        }

        if(highlight != null)
        {
            highlight.SetActive(bActive);
        }
    }
}
