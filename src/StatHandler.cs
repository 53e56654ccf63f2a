/*
 * Counts a number up in a text field from (target − amount) to target, in steps of a tenth every
 * 0.1 s, taking about a second.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatHandler : MonoBehaviour
{
    [SerializeField] private Text textField;
    
    private float startValue;
    private float targetValue;
    private float lerpVal = 0f;

    public void AddAmount(float targetValue, float amount)
    {
        this.targetValue = targetValue;
        startValue = targetValue - amount;
        lerpVal = 0f;

        InvokeRepeating("CountUp", 0.1f, 0.1f);
    }

    private void CountUp()
    {
        float currentValue = Mathf.Lerp(startValue, targetValue, lerpVal);
        // The finish check uses the value before the step, so the last tick shows Lerp at a
        // fraction of 1 or more, which Mathf.Lerp clamps to the exact target.
        bool finished = lerpVal >= 1f;
        lerpVal += 0.1f;
        if (finished)
        {
            CancelInvoke("CountUp");
        }
        textField.text = currentValue.ToString("F0");
    }
}
