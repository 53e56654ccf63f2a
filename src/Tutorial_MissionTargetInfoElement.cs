using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Adds a tutorial highlight that appears half a second after activation unless a tutorial phase is
/// running by then.
/// </summary>
public class Tutorial_MissionTargetInfoElement : MissionTargetInfoElement
{
    [SerializeField]
    private GameObject tutorialHighlight;

    public override void SetActivation(bool newActivationState)
    {
        base.SetActivation(newActivationState);

        // Needs both the requested state and bActive; otherwise the highlight is hidden at once.
        if(newActivationState && bActive)
            base.Invoke("ToggleHighlight", 0.5f);
        else
            tutorialHighlight.SetActive(false);
    } 

    void ToggleHighlight()
    {
        // The tutorial check happens when the delayed call fires, not when it is scheduled.
        if (TutorialUIManager.bTutorialPhaseActive())
            tutorialHighlight.SetActive(false);
        else
            tutorialHighlight.SetActive(true);
    }
}
