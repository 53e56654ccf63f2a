/*
 * Describes a hand: a general, a special unit and a list of unit ids.
 */
using UnityEngine;
using System.Collections.Generic;

public class HandData 
{

    public string generalID;
    public string specialUnitID;

    public List<string> unitIDs;

    public HandData() { }

    /// <summary>
    /// Builds a new unit list so that edits to the copy leave previous unchanged. previous.unitIDs
    /// must not be null.
    /// </summary>
    public HandData(HandData previous)
    {
        generalID = previous.generalID;
        specialUnitID = previous.specialUnitID;
        unitIDs = new List<string>();
        foreach(string unitId in previous.unitIDs)
        {
            unitIDs.Add(unitId);
        }
    }
}
