/*
 * Removes one tracked indicator by id; an unknown id does nothing but still finishes the action.
 */
using System.Collections.Generic;
using UnityEngine;

public class TMA_RemoveIndicatorWithId : TutorialMatchActionBase
{
    public string IndicatorId_s { get; set; }

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        base.Initialize(controller, mapping);

        IndicatorId_s = mapping.GetStringAt(0);
    }

    public override void Activate()
    {
        base.Activate();

        if (Controller.CurrentlyActiveIndicators.ContainsKey(IndicatorId_s))
        {
            IndicatorUIElement indicator = Controller.GetActiveIndicatorWithId(IndicatorId_s);

            // The controller's record is dropped before the UI element itself is removed.
            Controller.RemoveIndicatorInfo(IndicatorId_s);
            indicator.Remove();
        }

        MarkActionAsFinished();
    }


}
