/*
 * Removes every active indicator the controller tracks, then empties its dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class TMA_HideAllIndicators : TutorialMatchActionBase
{
    public override void Activate()
    {
        base.Activate();

        foreach(KeyValuePair<string, IndicatorUIElement> indicator in Controller.CurrentlyActiveIndicators)
        {
            indicator.Value.Remove();
        }

        // The dictionary is cleared after the loop because changing it during the foreach would
        // throw.
        Controller.CurrentlyActiveIndicators.Clear();

        MarkActionAsFinished();
    }
}
