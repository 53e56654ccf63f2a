/*
 * Debug component that clusters every entity owned by one player slot, pauses the editor, and
 * draws lines between the members of each large enough cluster.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ClusterSystemTest : MonoBehaviour
{
    /* Public Fields and Properties */
    public PlayerSlot SlotToTest;

    /// <summary>
    /// Passed to clustering, where two entities are related when their distance is at most twice
    /// this value.
    /// </summary>
    public float TestRadius;
    public float ClusterSize;

    public void FindClustersForAllEntitiesOfPlayer()
    {
        List<Entity> entites = Level.Instance.GetPlayerForSlot(SlotToTest).OwnedEntities;
        List<Cluster> clusters = ClusterSystem.CalculateClustersForEntities(entites, TestRadius);

        Debug.Break();

        // use gizmos to show outlines from every entity in a cluster
        clusters.ForEach(cluster => 
        {
            // The count must strictly exceed ClusterSize, so with 3 only clusters of four or more
            // nodes are drawn.
            if (cluster.Elements.Count > this.ClusterSize)
            {
                // Each drawn cluster gets one random colour, shared by all of its lines.
                Color randomColor = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0.0f, 1f), UnityEngine.Random.Range(0.0f, 1f));
                foreach (var element in cluster.Elements)
                {
                    foreach (var otherElement in cluster.Elements)
                    {
                        if (element != otherElement)
                        {
                            Debug.DrawLine(element.Entity.transform.position, otherElement.Entity.transform.position, randomColor);
                        }

                    }
                }
            }
        });
    }
}
