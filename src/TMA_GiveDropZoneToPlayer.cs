using UnityEngine;


public class TMA_GiveDropZoneToPlayer : TutorialMatchActionBase
{
    public string DropZoneId_s { get; set; }

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        base.Initialize(controller, mapping);

        // Field 0 is matched against the drop zone GameObject name.
        DropZoneId_s = mapping.GetStringAt(0);
    }

    public override void Activate()
    {
        base.Activate();

        // Every zone with that name is affected. A zone whose list is null is skipped, and the
        // Contains check keeps Player1 from being added twice.
        DropZoneHandler.Instance.DropZones.ForEach(x => 
        {
            // The logic expects players allowed to drop list to always contain player one, 
            // so if list is empty instead of checking if null, we check if contains player one
            if (x.PlayersAllowedToDrop != null && x.gameObject.name == DropZoneId_s && !x.PlayersAllowedToDrop.Contains(PlayerSlot.Player1))
            {
                x.PlayersAllowedToDrop.Add(PlayerSlot.Player1);            
            }
        });        

        MarkActionAsFinished();
    }
}
