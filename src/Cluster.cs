/*
 * Holds cluster nodes and builds from them a new list of their entities and their average
 * position.
 */
using UnityEngine;
using System.Collections.Generic;

public class Cluster
{
    public List<ClusterNode> Elements;

    public List<Entity> EntitiesInCluster
    {
        get
        {
            List<Entity> result = new List<Entity>();
            Elements.ForEach(x => result.Add(x.Entity));
            return result;
        }
    }

    public Vector3 Centre
    {
        get
        {
            // Sums each entity's position, then divides by the element count.
            return ClusterSystem.CalculateCenterOfElements(Elements, x => x.Entity.transform.position);
        }
    }
}
