/*
 * Animates a level-up: shows the old level, fills a cards-needed bar from zero over repeated
 * ticks, then shows the new level and runs the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UpgradePopupLevelDisplay : MonoBehaviour
{
  #region VARIABLES
  [SerializeField] Text levelTF;
  [SerializeField] Image cardsNeededFillBar;
  [SerializeField] Text cardsNeededTF;

  const float interval = 0.05f;

  private int level;
  private int cardsNeeded;
  private float Lerp;

  private Action callback;
  #endregion

  #region UI LOGIC
  public void Initialise(int newLevel, int cardsNeeded, Action callback)
  {
    level = newLevel;
    this.cardsNeeded = cardsNeeded;
    this.callback = callback;
    levelTF.text = "LEVEL : " + (level - 1).ToString();
    cardsNeededTF.text = "0 / " + cardsNeeded.ToString();
    cardsNeededFillBar.fillAmount = 0;
    // Ticks start after one second and repeat every 0.05 s, so the fill takes about twenty ticks.
    InvokeRepeating("UpdateDetails", 1f, interval);
  }




  void UpdateDetails()
  {
    Lerp += interval;
    // E.g. cardsNeeded 10 and Lerp 0.35 give floor(3.5) = 3, shown as "3 / 10".
    float amount = Mathf.Floor(cardsNeeded * Lerp);

    cardsNeededTF.text = amount.ToString() + " / " + cardsNeeded.ToString();
    cardsNeededFillBar.fillAmount = Lerp;

    if (Lerp >= 1f)
    {
      CancelInvoke("UpdateDetails");
      levelTF.text = "LEVEL : " + level.ToString();

      // Reset so that a later Initialise starts the fill from zero.
      Lerp = 0;

      if (callback != null)
      {
        callback();
      }
    }
  }

  #endregion
}
