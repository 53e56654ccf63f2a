/*
 * Freezes scaled game time by setting timeScale to zero, then finishes.
 */
using UnityEngine;


public class TMA_PauseMatch : TutorialMatchActionBase
{
    public override void Activate()
    {
        Time.timeScale = 0f;

        Finished = true;
    }
}
