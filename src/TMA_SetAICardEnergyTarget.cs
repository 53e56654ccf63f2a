/*
 * Sets the AI player's next card energy target from element 0.
 */
using UnityEngine;

public class TMA_SetAICardEnergyTarget : TutorialMatchActionBase
{
    public int CardEnergyTarget_i { get; set; }

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        base.Initialize(controller, mapping);

        CardEnergyTarget_i = mapping.GetIntAt(0);
    }

    public override void Activate()
    {
        base.Activate();

        // The player at slot index 1 is taken as the AI, and its AI is cast to EntireAI to reach
        // the target field.
        Player aiPlayer = Level.Instance.GetPlayerForSlot(GetPlayerSlotForIndex(1));
        EntireAI ai = aiPlayer.AI as EntireAI;

        ai.NextCardEnergyTarget = CardEnergyTarget_i;

        MarkActionAsFinished();
    }
}
