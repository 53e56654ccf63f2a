/*
 * Creates an indicator at a named UI spot and registers it under an id so that later actions can
 * remove it.
 */
using UnityEngine;

public class TMA_ShowIndicatorAtPos : TutorialMatchActionBase
{
    public string UISpotId_s { get; set; }
    public string IndicatorId_s { get; set; }

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        base.Initialize(controller, mapping);

        UISpotId_s = mapping.GetStringAt(0);
        IndicatorId_s = mapping.GetStringAt(1);
    }

    public override void Activate()
    {
        // The first UI spot whose Id matches element 0 gives the position, and element 1 is the id
        // stored with the controller.
        RectTransform uiSpot = Controller.UISpots.Find(x => x.Id == UISpotId_s).RectTransform;
        IndicatorUIElement ui = IngameUI.Instance.CreateIndicatorAtPos(uiSpot);

        Controller.AddIndicatorInfo(IndicatorId_s, ui);

        MarkActionAsFinished();
    }


}
