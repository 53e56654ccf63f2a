/*
 * Scene component that offers a static lookup of spawn formations by unit count; Awake stores the
 * instance that the static method reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnFormationsLevelDefinition : MonoBehaviour
{
    public List<SpawnFormations> SpawnFormations;
    public static SpawnFormationsLevelDefinition instance;

    public void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// A count of zero or less gets the first formation; otherwise the result is the first
    /// formation with exactly that many positions, or null if none match.
    /// </summary>
    public static SpawnFormations GetFormationsForUnitCount(int unitCount) {
        if (unitCount <= 0) {
            return instance.SpawnFormations[0];
        }
        return instance.SpawnFormations.Find(x => x.Positions.Count == unitCount);
    }
}
