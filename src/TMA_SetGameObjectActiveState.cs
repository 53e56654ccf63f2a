/*
 * Activates or deactivates a scene object that the controller references by id.
 */
using UnityEngine;

public class TMA_SetGameObjectActiveState : TutorialMatchActionBase
{
    public string GameObjectId_s { get; set; }
    public bool NewActiveState_b { get; set; }

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        base.Initialize(controller, mapping);

        GameObjectId_s = mapping.GetStringAt(0);
        NewActiveState_b = mapping.GetBoolAt(1);
    }

    public override void Activate()
    {
        base.Activate();

        // Takes the first referenced entry whose Id matches element 0; the bool in element 1 gives
        // the new active state.
        GameObject go = Controller.ReferencedGameObjects.Find(x => x.Id == GameObjectId_s).GameObject;

        go.SetActive(NewActiveState_b);

        MarkActionAsFinished();
    }

}
