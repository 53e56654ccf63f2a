/*
 * Small UI helpers called from outside. SetAnimatorBoolean sets or clears one named Animator bool.
 * SpriteFillAnimationHandler grows an Image's fillAmount from zero to a target over
 * FillAnimationTime, shaped by FillCurve.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetAnimatorBoolean : MonoBehaviour 
{
    public Animator Animator;
    public string BooleanName;

    public void ActivateBoolean()
    {
        Animator.SetBool(BooleanName, true);
    }

    public void DeactivateBoolean()
    {
        Animator.SetBool(BooleanName, false);
    }
}

public class SpriteFillAnimationHandler : MonoBehaviour
{
    public float FillAnimationTime = 1f;

    public Image TargetSprite;
    public AnimationCurve FillCurve;

    Warzone.System.Stopwatch Fillwatch;
    float TargetFillAmount;

    public void ShowAnimatedFill(float fillAmount)
    {
        // Each call restarts from an empty fill with a new stopwatch, so a running animation is
        // replaced.
        Fillwatch = new Warzone.System.Stopwatch();
        Fillwatch.Start(FillAnimationTime);
        TargetFillAmount = fillAmount;

        TargetSprite.fillAmount = 0f;
    }

    void Update()
    {
        if (Fillwatch != null && Fillwatch.IsRunning)
        {
            Fillwatch.UpdateTime();

            // The fill is curve(normalized time) times the target. For example, a target of 0.8
            // and a curve value of 0.5 give 0.4.
            var calculatedProgress = FillCurve.Evaluate(Fillwatch.TimePastNormalized);
            var targetFillAmount = calculatedProgress * TargetFillAmount;

            TargetSprite.fillAmount = targetFillAmount;
        }
    }
}
