/*
 * Turns the limit on playable cards on or off and sets which of five card positions stay usable.
 */
using System.Collections.Generic;

public class TMA_SetLimitUsableCards : TutorialMatchActionBase
{
    public bool NewLimitCardsState_b { get; set; }
    public bool AllowPos0_b { get; set; }
    public bool AllowPos1_b { get; set; }
    public bool AllowPos2_b { get; set; }
    public bool AllowPos3_b { get; set; }
    public bool AllowPos4_b { get; set; }

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        // Element 0 is the on/off state, and elements 1 to 5 allow positions 0 to 4.
        NewLimitCardsState_b = mapping.GetBoolAt(0);
        AllowPos0_b = mapping.GetBoolAt(1);
        AllowPos1_b = mapping.GetBoolAt(2);
        AllowPos2_b = mapping.GetBoolAt(3);
        AllowPos3_b = mapping.GetBoolAt(4);
        AllowPos4_b = mapping.GetBoolAt(5);
    }

    public override void Activate()
    {
        // Builds the allowed positions in ascending order; for example, flags true, false, true,
        // false, false give [0, 2], and with no flags set the list is empty.
        List<int> allowedPositions = new List<int>();

        if (AllowPos0_b)
        {
            allowedPositions.Add(0);
        }

        if (AllowPos1_b)
        {
            allowedPositions.Add(1);
        }

        if (AllowPos2_b)
        {
            allowedPositions.Add(2);
        }

        if (AllowPos3_b)
        {
            allowedPositions.Add(3);
        }

        if (AllowPos4_b)
        {
            allowedPositions.Add(4);
        }


        // The state and the list are passed to the card handler together.
        PlayerCardsHandler.Instance.SetLimitPlayableCards(NewLimitCardsState_b, allowedPositions);

        MarkActionAsFinished();
    }
}
