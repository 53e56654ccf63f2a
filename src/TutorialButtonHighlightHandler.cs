/*
 * Shows the fight button highlight only when a mission is available and no tutorial phase is
 * running; an active phase always hides it.
 */
using UnityEngine;

public class TutorialButtonHighlightHandler : MonoBehaviour {

    [SerializeField] private GameObject fightButtonHighlight;

    public void ToggleHighlight(bool bMissionAvailable)
    {
        if (TutorialUIManager.bTutorialPhaseActive())
        {
            fightButtonHighlight.SetActive(false);
            return;
        }

        fightButtonHighlight.SetActive(bMissionAvailable);
    }
}
