/*
 * Shows one stat with its increase and animates the value from old to new in 0.05 steps, starting
 * one second after Initialise; a new value of zero hides the row.
 */
using UnityEngine;
using UnityEngine.UI;


public class UpgradePopupStatDisplay : MonoBehaviour
{
  [SerializeField] Text labelTF;
  [SerializeField] Text MainValueTF;
  [SerializeField] Text differenceTF;

  float oldValue;
  float newValue;
  float lerp;

  private const float interval = 0.05f;

  public void Initialise(string name, float oldValue, float newValue)
  {
    this.oldValue = oldValue;
    this.newValue = newValue;

    if (newValue == 0)
    {
      gameObject.SetActive(false);
      return;
    }

    gameObject.SetActive(true);
    labelTF.text = name;
    MainValueTF.text = oldValue.ToString();
    differenceTF.text = string.Empty;

    // Equal values show a fixed number with no animation.
    if (oldValue != newValue)
    {
      MainValueTF.text = oldValue.ToString();
      float difference = newValue - oldValue;
      differenceTF.text = "+" + difference.ToString();
      InvokeRepeating("UpdateValues", 1f, interval);
    }


  }

  public void UpdateValues()
  {
    lerp += interval;
    // Mathf.Lerp clamps t to 0..1, so the last tick shows newValue exactly; e.g. 10 to 20 at lerp
    // 0.5 shows 15.
    MainValueTF.text = Mathf.Lerp(oldValue, newValue, lerp).ToString();

    if (lerp >= 1)
    {
      lerp = 0;
      CancelInvoke("UpdateValues");

    }

  }

}
