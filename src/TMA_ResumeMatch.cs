/*
 * Restores normal game speed with a timeScale of one, then finishes.
 */
using UnityEngine;


public class TMA_ResumeMatch : TutorialMatchActionBase
{

    public override void Activate()
    {
        Time.timeScale = 1f;

        Finished = true;
    }
}
