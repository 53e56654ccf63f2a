/*
 * Tutorial action that sets a player's hero energy to the amount read from element 0 and finishes
 * immediately.
 */
using UnityEngine;

public class TMA_GiveHeroEnergy : TutorialMatchActionBase
{
    public int EnergyAmount_i { get; set; }
    public int PlayerSlot_i { get; set; }

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        base.Initialize(controller, mapping);

        EnergyAmount_i = mapping.GetIntAt(0);
    }

    public override void Activate()
    {
        base.Activate();

        // The slot index is converted to a PlayerSlot, then to that slot's Player in the level.
        PlayerSlot slot = GetPlayerSlotForIndex(PlayerSlot_i);
        Player player = Level.Instance.GetPlayerForSlot(slot);

        player.SetHeroEnergy(EnergyAmount_i);

        MarkActionAsFinished();
    }


}
