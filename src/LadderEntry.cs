/*
 * One row of a trophy ladder holding identity, trophies, xp and a picture. Sorting entries with
 * the default comparer puts the most trophies first, and GetLevel derives a level from xp through
 * GlobalAppData.
 */
using System;
using UnityEngine;

public class LadderEntry : IComparable<LadderEntry>
{
    public string playerId
    {
        get;
        set;
    }

    public string username
    {
        get;
        set;
    }

    /// <summary>
    /// position based on the trophies compared to players in the ladder
    /// </summary>
    public int position
    {
        get;
        set;
    }

    public int trophies
    {
        get;
        set;
    }

    public bool bIsPlayer
    {
        get;
        set;
    }

    public int xp
    {
        get;
        set;
    }

    public Sprite profilePicture
    {
        get;
        set;
    }

    public int CompareTo(LadderEntry other)
    {
        // Operands are swapped for descending order: 300 against 200 gives -1, placing the 300
        // entry first; a null other throws.
        return other.trophies.CompareTo(this.trophies);
    }

    public int GetLevel()
    {
        return GlobalAppData.instance.GetLevelForXP(xp);
    }
}
