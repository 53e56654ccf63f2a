/*
 * Serializable holder for one formation, given as a list of 2D spawn positions.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SpawnFormations
{
    public List<Vector2> Positions;
}
