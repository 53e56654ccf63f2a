/*
 * Opens the debug GUI once Escape has been pressed a set number of times, each press restarting a
 * countdown that zeroes the count when it runs out. Opening also needs an object tagged
 * MainMenuDebugUI to exist.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Warzone.System;

public class GameManagerDebugHelper : MonoBehaviour
{
  public int BackButtonHitAmountToOpenDebugMenu;
  int TimesBackButtonHit;
  public float TimeUntilBackButtonHitsReset;

  private Stopwatch HitResetTimer;

  private bool ShowMenu;

  public GameObject MenuRoot
  {
    get { return GameObject.FindWithTag("MainMenuDebugUI"); }
  }

  bool InMatch 
  {
    get {
      return Level.Instance != null;
    }
  }

  void Start()
  {
    HitResetTimer = new Stopwatch();
    HitResetTimer.OnTimeIsUp += HandleResetTimeUp;
  }

  private void HandleResetTimeUp()
  {
    HitResetTimer.Stop();
    TimesBackButtonHit = 0;
  }

  void Update()
  {
    if (HitResetTimer.IsRunning) HitResetTimer.UpdateTime();
    if (!Input.GetKeyDown(KeyCode.Escape)) return;
    HitResetTimer.Start(TimeUntilBackButtonHitsReset);
    // With a threshold of 3, the third press inside the window opens the menu and the count
    // returns to zero; without a tagged menu the count keeps climbing.
    if (++TimesBackButtonHit < BackButtonHitAmountToOpenDebugMenu || MenuRoot == null) return;
    TimesBackButtonHit = 0;
    DebugGUI.Instance.Open();
  }
}
