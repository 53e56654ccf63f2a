/*
 * Shows one hand: the commander card, its hero unit, a special unit and the unit cards, together
 * with the average unit cost. Initialise shows the local player's hand with click callbacks.
 * InitialiseForOtherPlayer shows another profile's current hand without callbacks and uses that
 * profile's card levels. otherPlayerProfileData is null for the local player, and the helper
 * methods read it to choose the unit card mode and to decide whether a fallback special unit is
 * saved.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HandDisplayHandler : MonoBehaviour
{
    [SerializeField]
    CardHandler currentGeneral;
    [SerializeField]
    CardHandler currentHeroUnit;
    [SerializeField]
    CardHandler currentSpecialUnit;
    [SerializeField]
    CardHandler[] currentPlayerHand;
    [SerializeField]
    Text commanderNameTF;
    [SerializeField]
    Text averageCostTF;

    ProfileData otherPlayerProfileData = null;

    public void Initialise(HandData hand, System.Action<string> commanderClickFunc, System.Action<unitData, int> heroUnitClickFunc, System.Action<unitData, int> specialUnitFunc, System.Action<unitData, int> unitClickFunc)
    {
        // Cleared first because this component may have shown another player's hand before, and
        // the helper methods below read this field.
        otherPlayerProfileData = null;
        SetGeneralIcons(hand.generalID, commanderClickFunc, heroUnitClickFunc);
        SetSpecialUnit(hand.generalID, hand.specialUnitID, specialUnitFunc);
        SetUnitCards(hand.unitIDs, unitClickFunc);
    }

    public void InitialiseForOtherPlayer(ProfileData profile)
    {
        otherPlayerProfileData = profile;

        // Uses the hand at profile.currentHand; an index outside the hands list throws.
        HandData hand = profile.hands[profile.currentHand];
        SetGeneralIcons(hand.generalID, null, null);
        SetSpecialUnit(hand.generalID, hand.specialUnitID, null);
        SetUnitCards(hand.unitIDs, null);

    }

    private void SetGeneralIcons(string generalID, System.Action<string> commanderClickFunc, System.Action<unitData, int> heroUnitClickFunc)
    {
        if (!string.IsNullOrEmpty(generalID))
        {
            CommanderData c = GlobalAppData.instance.commanderDataDictionary[generalID];
            currentGeneral.Initialise(c, commanderClickFunc);

            if (commanderNameTF != null)
            {
                commanderNameTF.text = StringUtility.GetLocalizedString(c.uniqueID + "_name");
            }
            string heroUnitUniqueID = c.heroUnitInstanceID;


            unitData unitIcon = GlobalAppData.instance.unitsDictionary[heroUnitUniqueID];
            currentHeroUnit.Initialise(unitIcon, heroUnitClickFunc);
        }
        else
        {
            // With no commander id, the commander and hero slots are blanked, and SetSpecialUnit
            // blanks the special slot too.
            currentGeneral.InitialiseBlank(null);
            currentHeroUnit.InitialiseBlank(null);
        }

    }

    private void SetSpecialUnit(string generalID, string currentSpecialID, System.Action<unitData, int> unitClickFunc)
    {
        if(string.IsNullOrEmpty(generalID))
        {
            currentSpecialUnit.InitialiseBlank(null);
            return;
        }

        CommanderData c = GlobalAppData.instance.commanderDataDictionary[generalID];

        List<string> ids = c.GetHeroSpecialUnits();

        string id = currentSpecialID;

        // An unset or invalid special unit falls back to the commander's first one and, for the
        // local player's own hand, is saved to the profile; throws if the commander has none.
        if (string.IsNullOrEmpty(currentSpecialID) || !ids.Contains(currentSpecialID))
        {
            id = ids[0];
            if (otherPlayerProfileData == null)
            {
                GlobalAppData.instance.ChangeSelectedSpecialUnit(id);
            }
        }

        unitData unit = GlobalAppData.instance.unitsDictionary[id];
        currentSpecialUnit.Initialise(unit, unitClickFunc);
    }

    private void SetUnitCards(List<string> unitIDs, System.Action<unitData, int> unitClickFunc)
    {
        float totalCost = 0.0f;
        int totalAverage = 0;

        // Every card is blanked and its animator, if it has one, is restarted before filling, so
        // slots the loop skips keep the blank look.
        foreach (CardHandler c in currentPlayerHand)
        {
            c.InitialiseBlank(unitClickFunc);
            Animator animator = c.GetComponent<Animator>();
            if (animator != null)
            {
                animator.SetTrigger("restart");
            }
        }

        for (int i = 0; i < currentPlayerHand.Length; i++)
        {
            // Slots past the end of unitIDs stay blank. An empty id also leaves its slot blank and
            // is left out of the average.
            if (i > unitIDs.Count - 1)
            {
                currentPlayerHand[i].InitialiseBlank(unitClickFunc);
            }
            else
            {
                if (string.IsNullOrEmpty(unitIDs[i]))
                {
                    continue;
                }
                unitData unit = GlobalAppData.instance.unitsDictionary[unitIDs[i]];
                if (otherPlayerProfileData == null)
                {
                    currentPlayerHand[i].Initialise(unit, unitClickFunc);
                }
                else
                {
                    // Each card's level comes from the other player's collection, and a card
                    // missing there throws.
                    int level = otherPlayerProfileData.cardCollection[unit.uniqueID].level;
                    currentPlayerHand[i].InitialiseForOpponent(unit, level, unitClickFunc) ;
                }
                totalCost += unit.cost;
                totalAverage++;
            }
        }

        if (averageCostTF != null)
        {
            // Averages over filled slots only, so costs 3, 4 and 5 give 12 / 3 = "4.0", and no
            // filled slots shows "0.0".
            float avg = totalAverage > 0 ? totalCost / totalAverage : 0.0f;
            averageCostTF.text = avg.ToString("0.0");
        }

    }
}
