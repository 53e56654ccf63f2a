/*
 * Shows the level's game time as minutes and two-digit seconds and turns the text red in overtime.
 * It subscribes to Level.Instance events in Start, so a Level must exist by then.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameTimer : MonoBehaviour
{
  public Text TimeText;
  public Animator VisStateAnimator;

  void Start ()
  {
	    Level.Instance.OnGameTimeChanged += HandleGameTimeChanged;
	    Level.Instance.OnGameStateChanged += HandleGameStateChanged;
	}

  private void HandleGameTimeChanged(float newTime)
  {
    string newClockTime = ConvertToClockTime(newTime);
    TimeText.text = newClockTime;
  }

  private string ConvertToClockTime(float newTime)
  {
    // For 125.7 seconds, minutes is 2 and seconds is 125 minus 120, giving 5, shown as "2:05";
    // fractions are cut off, not rounded.
    int minutes = (int) (newTime/60f);
    int seconds = (int) newTime - (minutes*60);
    string displayTime = minutes.ToString() + ":" + seconds.ToString("00");
    return displayTime;
  }

  private void HandleGameStateChanged(GameState state)
  {
    if (state == GameState.Overtime)
    {
      TimeText.color = Color.red;
    }
  }
  
  public void SetVizActivation(bool newState)
  {
        VisStateAnimator.SetBool("on", newState);
  }
}
