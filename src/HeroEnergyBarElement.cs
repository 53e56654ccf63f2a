/*
 * Draws one segment of the hero energy meter, covering a fractional range [min, max] of the 0–100
 * energy scale; UpdatForFill maps the energy into that range and sets the fill and the glow.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroEnergyBarElement : MonoBehaviour {

    public Image ImgFill;
    public Animator Animator;

    float MinFillThreshold;
    float MaxFillThreshold;

    float FillLength { get { return MaxFillThreshold - MinFillThreshold; } }

    public void Setup(float minFill, float maxFill) {
        MinFillThreshold = minFill;
        MaxFillThreshold = maxFill;

        ImgFill.fillAmount = 0f;
    }

    /// <summary>
    /// Example: for the range 0.3–0.6, an energy of 45 gives (0.45−0.3)/0.3 = 0.5 fill; 60 or more
    /// clamps to 1 and turns the glow on.
    /// </summary>
    public void UpdatForFill(float newFillValue) {
        // decrease by min value
        float diff = ( newFillValue / 100f ) - MinFillThreshold;

        // diff division factor
        float diffFactor = diff / FillLength;

        // clamp
        diffFactor = Mathf.Clamp01(diffFactor);

        ImgFill.fillAmount = diffFactor;
        SetGlow(diffFactor >= 1f);
    }

    void SetGlow(bool newActivation) {
        Animator.SetBool("PowerUp", newActivation);
    }
}
