using System.Collections.Generic;

/// <summary>
/// An entity in ClusterSystem's graph, with the nodes found within reach of it.
/// </summary>
public class ClusterNode
{
    public Entity Entity;
    public List<ClusterNode> Relations;
}
