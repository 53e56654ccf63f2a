using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Finds groups of entities standing close together. A unit can belong to several clusters, but no
/// cluster is contained in another one.
/// </summary>
public class ClusterSystem
{
    /* calculates for a list of entities all the clusters of entities in their close distance */
    public static List<Cluster> CalculateClustersForEntities(List<Entity> entities, float testRadius)
    {
        // Null entities are skipped here, so later steps never touch a null Entity.
        List<ClusterNode> clusterNodes = new List<ClusterNode>();

        // make  node for every entity
        foreach (var entity in entities)
        {
            if (entity == null)
            {
                Debug.LogError("One day I am going to kill these damn not vanishing entites! HANDLE IT, MAN!");
                continue;
            }
            ClusterNode newNode = new ClusterNode();
            newNode.Entity = entity;
            newNode.Relations = new List<ClusterNode>();
            clusterNodes.Add(newNode);
        }

        // Caps how many neighbours each node keeps. Nodes are taken in list order, so past the cap
        // the later nearby entities are never linked. Relations can then be one-sided: A lists B
        // while B does not list A.
        int maxNumberOfRelationShips = 5;

        // create relationships between nodes
        // test every node with every other node in the cluster, exclude of course the same node
        for (int nodeOneIndex = 0; nodeOneIndex < clusterNodes.Count; nodeOneIndex++)
        {
            // Counted separately for each nodeOne, so the cap applies per node, not in total.
            int relations = 0; // do not search for more relations for this node if more than make sense

            ClusterNode nodeOne = clusterNodes[nodeOneIndex];

            for (int nodeTwoIndex = 0; nodeTwoIndex < clusterNodes.Count; nodeTwoIndex++)
            {
                ClusterNode nodeTwo = clusterNodes[nodeTwoIndex];
                bool areSameNode = nodeOne == nodeTwo;

                if (!areSameNode)
                {
                    // test their distsnce
                    float distance = Vector3.Distance(nodeOne.Entity.transform.position, nodeTwo.Entity.transform.position);

                    // relationship found if distance is smaller equal two times test radius
                    if (distance <= testRadius * 2.0f)
                    {
                        // Two entities relate when their test circles touch or overlap. With
                        // testRadius 3, centres up to 6 apart are linked.
                        nodeOne.Relations.Add(nodeTwo);
                        relations++;

                        if (relations >= maxNumberOfRelationShips)
                        {
                            break;
                        }
                    }
                }
            }
        }

        // after created the nodes with their relationships, calculate them into clusters
        List<Cluster> foundClusters = new List<Cluster>();

        // Every node yields its own candidate clusters. Overlapping results from different nodes
        // are merged below.
        foreach (ClusterNode node in clusterNodes)
        {
            List<Cluster> nodeClusters = FindClustersForNode(node);
            List<Cluster> filteredClusters = FilterClusters(nodeClusters);

            // add only clusters that we do not already have
            foreach (var cluster in filteredClusters)
            {
                // Duplicates are only recognised when they have the same members, since each call
                // builds new Cluster objects.
                if (!ClusterInList(cluster, foundClusters))
                {
                    foundClusters.Add(cluster);
                }
            }
        }

        return foundClusters;
    }

    /// <summary>
    /// Builds every group of neighbours that are all related to each other, then adds node to each
    /// group. Without relations, the result is a single cluster holding only node. With k
    /// neighbours there can be up to 2^k clusters, so the relation cap of 5 keeps this at 32 or
    /// fewer.
    /// </summary>
    static List<Cluster> FindClustersForNode(ClusterNode node)
    {
        // store multiple clusters: the highest cluster has the most relationships and the best fit for the relation for nodes
        // present and forms the main list for cluster generation,
        // this will result in a multitude of smaller clusters that may include nodes not connected with themselves
        // but within the whole biggest cluster, this way each node has all possibilities
        List<Cluster> clusters = new List<Cluster>();
        // Starts from an empty cluster, so each neighbour can also begin a cluster of its own.
        Cluster newCluster = new Cluster();
        newCluster.Elements = new List<ClusterNode>();
        clusters.Add(newCluster);

        // cluster always contains means that we do not have to add nodes that are already part of a cluster
        HashSet<ClusterNode> clusterContains = new HashSet<ClusterNode>();

        // find every relationship for all the nodes and add them together to the highest cluster
        List<ClusterNode> unvisitedNodes = new List<ClusterNode>();
        node.Relations.ForEach(x => unvisitedNodes.Add(x));

        while (unvisitedNodes.Count > 0)
        {
            ClusterNode first = unvisitedNodes[0];

            List<Cluster> tempResult = new List<Cluster>();
            // New clusters go into a copy, because clusters is being enumerated below and must not
            // change during that loop.
            clusters.ForEach(x => tempResult.Add(x));

            // create new clusters where this node is part of ( together with other elements)
            // this is to create such a thing like entity-island where some parts are not together but all together have relationships
            foreach (var cluster in clusters)
            {
                // test if every element of relationshipNode can be found in node's other relationships
                // if it can, then we need to create a new highest cluster for every relationship
                bool canBeCombined = true;
                foreach (var cluster_element in cluster.Elements)
                {
                    // Only first's own relations are checked. A cluster joins first only if first
                    // relates to every member already in it.
                    if (!first.Relations.Contains(cluster_element))
                    {
                        canBeCombined = false;
                        break;
                    }
                }

                // create new cluster that contains all previous element of the highest cluster plus the new one, this is to combine them
                if (canBeCombined)
                {
                    newCluster = new Cluster();
                    newCluster.Elements = new List<ClusterNode>();
                    cluster.Elements.ForEach(x => newCluster.Elements.Add(x));
                    newCluster.Elements.Add(first);

                    tempResult.Add(newCluster);
                }
            }

            clusters = tempResult;
            // Always takes the head of the list and then removes it, so every neighbour is visited
            // exactly once.
            unvisitedNodes.Remove(first);
        }

        // add node-p as last one: the one where we created possible clusters for
        foreach (var cluster in clusters)
        {
            // node is added last, because it was never put into unvisitedNodes and never took part
            // in the membership checks.
            cluster.Elements.Add(node);
        }

        /* all possible clusters are already calculated now */

        return clusters;
    }

    /// <summary>
    /// Drops every cluster whose members all appear in a strictly larger cluster. Clusters of equal
    /// size are kept, even if they are duplicates. ClusterInList removes those.
    /// </summary>
    static List<Cluster> FilterClusters(List<Cluster> foundClusters)
    {
        List<Cluster> result = new List<Cluster>();
        foundClusters.ForEach(x => result.Add(x));

        // we need to filter the found clusters since we create possible duplicates and entities found by player entities that dont belong to the person
        foreach (var cluster in foundClusters)
        {
            foreach (var other_cluster in foundClusters)
            {
                // test bigger against smaller
                if (other_cluster.Elements.Count > cluster.Elements.Count)
                {
                    // test if a cluster contains the same elements => delete smaller containing cluster
                    bool candidate_found = true;

                    foreach (var testEntity in cluster.Elements)
                    {
                        if (!other_cluster.Elements.Contains(testEntity))
                        {
                            candidate_found = false;
                            break;
                        }
                    }

                    if (candidate_found)
                    {
                        // The same cluster can be removed more than once. Remove simply returns
                        // false when the cluster is already gone.
                        result.Remove(cluster);
                    }
                }
            }
        }
        return result;
    }

    /* returns whether a given cluster is in a given list, means it contains the exact same items */
    static bool ClusterInList(Cluster testCluster, List<Cluster> clusters)
    {
        foreach (var cluster in clusters)
        {
            if (ClustersAreIdentical(testCluster, cluster))
            {
                return true;
            }
        }
        return false;
    }

    /* returns whether both clusters are identical */
    static bool ClustersAreIdentical(Cluster testCluster, Cluster cluster)
    {
        // if they are not the same size: can not be identical!
        if (testCluster.Elements.Count != cluster.Elements.Count)
        {
            return false;
        }

        foreach (var element in testCluster.Elements)
        {
            if (!cluster.Elements.Contains(element))
            {
                return false;
            }
        }

        return true;
    }

    public delegate Vector3 GetVectorOfElement<T>(T element);

    /* give for a generic list a function to return the element's vector position and the function calculates the mid of it */
    public static Vector3 CalculateCenterOfElements<T>(List<T> elements, GetVectorOfElement<T> getVectorDelegate)
    {
        Vector3 vectorsSum = Vector3.zero;

        elements.ForEach(x => vectorsSum += getVectorDelegate(x));

        return vectorsSum / elements.Count;
    }

    /* given a list of entities, returns the mid point, requires entities to not be null */
    public static Vector3 CalculateCenterOfEnties(List<Entity> entities)
    {
        return CalculateCenterOfElements<Entity>(entities, x => x.transform.position);
    }
}
