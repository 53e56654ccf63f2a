/*
 * Sets the order in which the player's cards cycle, using up to eight card ids from the step data.
 */
using System.Collections.Generic;
using UnityEngine;


public class TMA_SetPlayerDeckCycle : TutorialMatchActionBase
{
    public string CardIdAtPos0 { get; set; }
    public string CardIdAtPos1 { get; set; }
    public string CardIdAtPos2 { get; set; }
    public string CardIdAtPos3 { get; set; }
    public string CardIdAtPos4 { get; set; }
    public string CardIdAtPos5 { get; set; }
    public string CardIdAtPos6 { get; set; }
    public string CardIdAtPos7 { get; set; }

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        // Elements 0 to 7 give the card ids for cycle positions 0 to 7.
        CardIdAtPos0 = mapping.GetStringAt(0);
        CardIdAtPos1 = mapping.GetStringAt(1);
        CardIdAtPos2 = mapping.GetStringAt(2);
        CardIdAtPos3 = mapping.GetStringAt(3);
        CardIdAtPos4 = mapping.GetStringAt(4);
        CardIdAtPos5 = mapping.GetStringAt(5);
        CardIdAtPos6 = mapping.GetStringAt(6);
        CardIdAtPos7 = mapping.GetStringAt(7);
    }

    public override void Activate()
    {
        // Empty ids are skipped and the rest keep their order, so ids a, empty, b give the list
        // [a, b]; the list can be shorter than eight or even empty.
        List<string> cardIds = new List<string>();

        if (CardIdAtPos0 != string.Empty)
        {
            cardIds.Add(CardIdAtPos0);
        }

        if (CardIdAtPos1 != string.Empty)
        {
            cardIds.Add(CardIdAtPos1);
        }

        if (CardIdAtPos2 != string.Empty)
        {
            cardIds.Add(CardIdAtPos2);
        }

        if (CardIdAtPos3 != string.Empty)
        {
            cardIds.Add(CardIdAtPos3);
        }

        if (CardIdAtPos4 != string.Empty)
        {
            cardIds.Add(CardIdAtPos4);
        }

        if (CardIdAtPos5 != string.Empty)
        {
            cardIds.Add(CardIdAtPos5);
        }

        if (CardIdAtPos6 != string.Empty)
        {
            cardIds.Add(CardIdAtPos6);
        }

        if (CardIdAtPos7 != string.Empty)
        {
            cardIds.Add(CardIdAtPos7);
        }

        // The compacted list goes to the card handler, and the action finishes at once.
        PlayerCardsHandler.Instance.SetSpecificPlayerDeckCycle(cardIds);
        MarkActionAsFinished();
    }

}
