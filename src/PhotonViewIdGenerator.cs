using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// To deterministically setup entities on every client participants, we set up the photonView id manually
/// </summary>
public class PhotonViewIdGenerator
{
    /// <summary>
    /// Limit range of generator to prevent similiar generation on matches since loading a match might takes some time. 
    /// Yes, we could pass this in as a seed for creating instance of random class in SonicBehaviour.cs, but this way we have at least two protections.
    /// </summary>
    static int MinId;

    /// <summary>
    /// Limit range of generator to prevent similiar generation on matches since loading a match might takes some time. 
    /// Yes, we could pass this in as a seed for creating instance of random class in SonicBehaviour.cs, but this way we have at least two protections.
    /// </summary>
    static int MaxId;

    /// <summary>
    /// Holds the view IDs in use, so no two entities get the same ID. Setup has to run before the
    /// first ID is assigned.
    /// </summary>
    static List<int> AssignedIds;

    public static void Setup(int min, int max)
    {
        MinId = min;
        MaxId = max;

        AssignedIds = new List<int>();
    }

    public static void AssignIdToEntity(Entity entity)
    {
        int id = GetId();
        entity.photonView.viewID = id;
        // The ID is released when the entity is destroyed, so it can be handed out again.
        entity.Model.OnDestroyed += FreeId;
    }

    static int GetId()
    {
        // -1 works as a "not yet drawn" marker, so -1 is never returned as an ID.
        int result = -1;

        // Draws again until it hits an unused ID. The range must contain at least one free value,
        // otherwise this loop never ends.
        while (AssignedIds.Contains(result) || result == -1)
        {
            // Next excludes max, so IDs fall between MinId and MaxId - 1. All clients share the
            // seed, so they draw the same sequence.
            result = SeededRandomizer.Instance.GetInt(MinId, MaxId);
        }

        AssignedIds.Add(result);
        return result;
    }

    static void FreeId(Entity entity)
    {
        AssignedIds.Remove(entity.photonView.viewID);
    }
}
