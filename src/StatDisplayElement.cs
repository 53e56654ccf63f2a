/*
 * Shows one numeric stat and, when it changed, the gain with an optional count-up animation; a
 * value of zero hides the element. The animation repeatedly invokes UpdateValues, which steps lerp
 * toward 1 and cancels itself on arrival.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatDisplayElement : MonoBehaviour
{
    [SerializeField]
    Text valueTF;
    [SerializeField]
    Text diffTF;
    [SerializeField]
    bool showNoDecimal;

    float oldValue;
    float newValue;
    float lerp;
    const float interval = 0.05f;

    public void Initialise(float val)
    {
        if(val == 0)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            if(showNoDecimal)
                valueTF.text = val.ToString("F0");
            else
                valueTF.text = val.ToString();
            diffTF.text = string.Empty;
        }
    }

    /// <summary>
    /// Hides on a zero new value; otherwise shows the old value and, if they differ, the difference
    /// behind a plus sign, so 10 to 14 shows "+4".
    /// </summary>
    public void Initialise(float oldVal, float newVal, bool bAnimate)
    {
        oldValue = oldVal;
        newValue = newVal;
        if (newValue == 0)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            valueTF.text = oldValue.ToString();
            diffTF.text = string.Empty;
            if (oldValue != newValue)
            {
                valueTF.text = oldValue.ToString();
                float diff = newValue - oldValue;
                diffTF.text = "+" + diff.ToString();
                // Starts after 1 second and repeats every 0.05 seconds, so about 20 ticks, roughly
                // one more second, bring lerp to 1.
                if(bAnimate)
                    InvokeRepeating("UpdateValues", 1f, interval);
            }
        }
    }

    public void UpdateValues()
    {
        lerp += interval;
        if(showNoDecimal)
            valueTF.text = Mathf.Lerp(oldValue, newValue, lerp).ToString("F0");
        else
            valueTF.text = Mathf.Lerp(oldValue, newValue, lerp).ToString();
        // Mathf.Lerp clamps t to 1, so the last tick shows exactly newValue; lerp is reset so a
        // later animation starts again from the old value.
        if (lerp >= 1f)
        {
            lerp = 0f;
            CancelInvoke("UpdateValues");
        }
    }
}
