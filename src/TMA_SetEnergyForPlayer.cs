/// <summary>
/// Tutorial action whose step data holds a player slot index in element 0 and an energy amount in
/// element 1; on activation it sets that player's energy points to the amount and finishes
/// immediately.
/// </summary>
public class TMA_SetEnergyForPlayer : TutorialMatchActionBase
{
    public int PlayerSlot_i { get; set; }
    public int EnergyAmount_i { get; set; }

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        base.Initialize(controller, mapping);

        PlayerSlot_i = mapping.GetIntAt(0);
        EnergyAmount_i = mapping.GetIntAt(1);
    }

    public override void Activate()
    {
        base.Activate();

        PlayerSlot slot = GetPlayerSlotForIndex(PlayerSlot_i);
        Player player = Level.Instance.GetPlayerForSlot(slot);

        player.SetEnergyPoints(EnergyAmount_i);

        MarkActionAsFinished();
    }
}
