/*
 * Pauses and resumes this object's Animator while a card is being dragged, by setting its "Pause"
 * bool from CardDragHandler's start and stop drag events; Start subscribes to both events and
 * OnDestroy unsubscribes.
 */
using UnityEngine;

public class AnimationPauser : MonoBehaviour
{

    Animator Animator;

    private void Start()
    {
        Animator = GetComponent<Animator>();

        // Throwing here ends Start before the subscriptions, so neither handler can later run with
        // a null Animator.
        if (Animator == null)
        {
            throw new System.Exception($"{nameof(AnimationPauser)}: Missing Animator to handle pause for.");
        }

        CardDragHandler.Instance.OnStartDraggingCard += PauseAnimation;
        CardDragHandler.Instance.OnStopDraggingCard += ResumeAnimation;
    }

    private void OnDestroy()
    {
        if (CardDragHandler.Instance != null)
        {
            CardDragHandler.Instance.OnStartDraggingCard -= PauseAnimation;
            CardDragHandler.Instance.OnStopDraggingCard -= ResumeAnimation;
        }
    }

    void PauseAnimation() {
        // activeSelf checks only the animator's own GameObject, not its parents.
        if (Animator.gameObject.activeSelf) {
            Animator.SetBool("Pause", true);
        }
    }

    void ResumeAnimation() {
        if (Animator.gameObject.activeSelf) {
            Animator.SetBool("Pause", false);
        }
    }
}
