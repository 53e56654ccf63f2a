/*
 * Shows one progress block as filled or empty and narrows its glow to match the number of blocks.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeProgressBlockHandler: MonoBehaviour
{
    [SerializeField]
    private GameObject activeImage;
    [SerializeField]
    private GameObject inactiveImage;
    [SerializeField]
    private GameObject glowHighlight;

    public void Initialise(bool bActive, int amount)
    {
        activeImage.SetActive(bActive);
        inactiveImage.SetActive(!bActive);
        rescaleHighlightDependingOnGameAmount(amount);
    }

    private void rescaleHighlightDependingOnGameAmount(int amount)
    {
        Vector3 scale = glowHighlight.transform.localScale;
        // Scales relative to the current value: x of 1 becomes 0.2 for 5 blocks, and a second call
        // narrows it again.
        scale.x /= (float)amount;
        glowHighlight.transform.localScale = scale;
    }
}
