/*
 * Holds a waypoint graph and finds shortest paths through it with Dijkstra's algorithm, and finds
 * the waypoint nearest to a position. Relations are edges that can be walked both ways; Start sets
 * each edge's Distance to the world distance between its two waypoints. A path search builds
 * distance, unvisited and predecessor tables, settles the closest unvisited waypoint repeatedly,
 * then walks predecessors back from the target.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class WaypointHandler : MonoBehaviour {
    public enum PathfindingMode {
        Direct,
        WayTraversal
    }


    public List<Waypoint> InitialWaypoints;

    public List<Waypoint> Waypoints;
    public List<WaypointRelation> Relations;

    private static WaypointHandler _instance;
    /// <summary>
    /// Set in Awake, so the last handler to wake is the one returned.
    /// </summary>
    public static WaypointHandler Instance {
        get {
            return _instance;
        }
    }



    public Waypoint GetWaypointById(string wpId) {
        // Matches the waypoint's GameObject name and returns null when no name matches.
        return Waypoints.Find(x => x.gameObject.name == wpId);
    }


    void Awake() {
        _instance = this;
    }

    void Start() {
        foreach (WaypointRelation relation in Relations) {
            // Overwrites any serialized Distance, so edge costs always match the scene layout at
            // start.
            float distance = (relation.TargetWaypoint.transform.position - relation.StartingWaypoint.transform.position).magnitude;
            relation.Distance = distance;
        }
    }

    public List<Waypoint> FindShortesPathBetweenWaypoints(Waypoint start, Waypoint target) {
        Dictionary<Waypoint, float> nodeDistances = new Dictionary<Waypoint, float>();
        List<Waypoint> unvisitedWaypoints = new List<Waypoint>();
        Dictionary<Waypoint, Waypoint> predecessor = new Dictionary<Waypoint, Waypoint>();

        InitializeDijkstra(nodeDistances, unvisitedWaypoints, predecessor, start);
        SolveDijkstra(nodeDistances, unvisitedWaypoints, predecessor);

        // If the target was never reached it has no predecessor, and the path is just the target.
        List<Waypoint> path = GetPath(predecessor, target);
        return path;
    }

    private void InitializeDijkstra(Dictionary<Waypoint, float> nodeDistances, List<Waypoint> unvisitedWaypoints, Dictionary<Waypoint, Waypoint> predecessors, Waypoint startWP) {
        foreach (Waypoint wp in Waypoints) {
            // Every waypoint starts at infinite distance with no predecessor; only the start is
            // set to 0 afterwards.
            nodeDistances.Add(wp, Mathf.Infinity);
            unvisitedWaypoints.Add(wp);
            predecessors.Add(wp, null);
        }
        nodeDistances[startWP] = 0;
    }

    private void SolveDijkstra(Dictionary<Waypoint, float> nodeDistances, List<Waypoint> unvisitedWaypoints, Dictionary<Waypoint, Waypoint> predecessor) {
        while (unvisitedWaypoints.Count > 0) {
            // Returns null once the remaining nodes are all at infinity (unreachable); those can
            // never be settled, so the search stops there.
            Waypoint waypoint = GetWPWithLowestDistance(nodeDistances, unvisitedWaypoints);
            if (waypoint == null)
                break;
            UpdateNeightbors(waypoint, nodeDistances, predecessor, unvisitedWaypoints);
            unvisitedWaypoints.Remove(waypoint);
        }
    }

    /// <summary>
    /// A linear scan over every node for each settle step; ties keep the first waypoint found,
    /// because the comparison is strict.
    /// </summary>
    private Waypoint GetWPWithLowestDistance(Dictionary<Waypoint, float> nodeDistances, List<Waypoint> unvisisitedWaypoints) {
        Waypoint minKey = null;
        float minValue = Mathf.Infinity;
        foreach (var pair in nodeDistances) {
            if (unvisisitedWaypoints.Contains(pair.Key) && pair.Value < minValue) {
                minKey = pair.Key;
                minValue = pair.Value;
            }
        }

        return minKey;
    }

    private void UpdateNeightbors(Waypoint currentWaypoint, Dictionary<Waypoint, float> nodeDistances, Dictionary<Waypoint, Waypoint> predecessor, List<Waypoint> unvisitedWaypoints) {
        // A relation is checked from both ends, which makes every edge bidirectional.
        foreach (WaypointRelation relation in Relations) {
            if (relation.StartingWaypoint == currentWaypoint) {
                if (unvisitedWaypoints.Contains(relation.TargetWaypoint))
                    Update(currentWaypoint, relation.TargetWaypoint, nodeDistances, predecessor, relation);
            } else if (relation.TargetWaypoint == currentWaypoint) {
                if (unvisitedWaypoints.Contains(relation.StartingWaypoint))
                    Update(currentWaypoint, relation.StartingWaypoint, nodeDistances, predecessor, relation);
            }

        }
    }

    private static void Update(Waypoint currentWaypoint, Waypoint neighbor, Dictionary<Waypoint, float> nodeDistances, Dictionary<Waypoint, Waypoint> predecessor, WaypointRelation relation) {
        float currentDistance = nodeDistances[currentWaypoint];
        float newPossibleDistance = currentDistance + relation.Distance;

        // Relaxation example: the current node is at 3, the edge is 2 and the neighbour is at 6,
        // so the neighbour becomes 5 with the current node as its predecessor; a neighbour at 4
        // would be left unchanged.
        if (newPossibleDistance < nodeDistances[neighbor]) {
            nodeDistances[neighbor] = newPossibleDistance;
            predecessor[neighbor] = currentWaypoint;
        }
    }

    private List<Waypoint> GetPath(Dictionary<Waypoint, Waypoint> predecessor, Waypoint target) {
        List<Waypoint> path = new List<Waypoint>();
        path.Add(target);

        Waypoint lastVisited = target;
        // The start has no predecessor, so the walk stops there. With C preceded by B and B
        // preceded by A, a target of C gives A, B, C.
        while (predecessor[lastVisited] != null) {
            path.Insert(0, predecessor[lastVisited]);
            lastVisited = predecessor[lastVisited];
        }

        return path;
    }


    public Waypoint FindClosestWaypointFromList(Vector3 position, List<Waypoint> waypoints) {
        // The list must not be empty, because the first entry is read before the loop; on ties the
        // earlier waypoint wins.
        Waypoint closestWP = waypoints[0];
        float distance = GetDistanceBetweenVectors(position, closestWP.transform.position);

        foreach (Waypoint wp in waypoints) {
            float tempDist = GetDistanceBetweenVectors(position, wp.transform.position);
            if (tempDist < distance) {
                closestWP = wp;
                distance = tempDist;
            }
        }
        return closestWP;
    }

    public Waypoint FindClosestInitialWaypoint(Vector3 position) {
        return FindClosestWaypointFromList(position, InitialWaypoints);
    }

    /// <summary>
    /// Delegates to the supplied list and does not read InitialWaypoints.
    /// </summary>
    public Waypoint FindClosestInitialWaypoint(Vector3 position, List<Waypoint> waypoints) {
        return FindClosestWaypointFromList(position, waypoints);
    }

    public Waypoint FindClosestWaypoint(Vector3 position) {
        return FindClosestWaypointFromList(position, Waypoints);
    }


    private float GetDistanceBetweenVectors(Vector3 vec1, Vector3 vec2) {
        return (vec2 - vec1).magnitude;
    }
}

[Serializable]
public class WaypointRelation {
    public Waypoint StartingWaypoint;
    public Waypoint TargetWaypoint;

    public float Distance;

    public WaypointRelation(Waypoint start, Waypoint target, float distance) {
        StartingWaypoint = start;
        TargetWaypoint = target;
        Distance = distance;
    }
}
