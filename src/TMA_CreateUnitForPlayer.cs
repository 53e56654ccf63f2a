/*
 * Tutorial action that spawns one entity for a player at a grid position read from the step data,
 * then finishes at once.
 */
using UnityEngine;

public class TMA_CreateUnitForPlayer : TutorialMatchActionBase
{
    public int PosX_i { get; set; }
    public int PosY_i { get; set; }
    public int PlayerSlot_i { get; set; }
    public string EntityId_s { get; set; }

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        base.Initialize(controller, mapping);

        // Elements 0 to 3 hold x, y, the player slot index and the entity id, in that order.
        PosX_i = mapping.GetIntAt(0);
        PosY_i = mapping.GetIntAt(1);
        PlayerSlot_i = mapping.GetIntAt(2);
        EntityId_s = mapping.GetStringAt(3);
    }

    public override void Activate()
    {
        base.Activate();

        PlayerSlot slot = GetPlayerSlotForIndex(PlayerSlot_i);

        // The final argument asks for a single entity at the position built from the two integers.
        Level.Instance.AddEntitiesForPlayerAtPos(EntityId_s, slot, new Vector2(PosX_i, PosY_i), 1);

        MarkActionAsFinished();
    }
}
