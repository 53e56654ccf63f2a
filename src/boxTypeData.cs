using UnityEngine;

/*
 * This class is used to store and retrieve referenced data ids.
 */
public class boxTypeData : IUniqueId
{
    public string uniqueID { get; set; }

    public int type { get; set; }

    public string name { get; set; }

    /// <summary>
    /// get materialname for locked box needed from client
    /// </summary>
    public string usedMaterial { get; set; }

    /// <summary>
    /// get prefabname for locked box needed from client
    /// </summary>
    public string iconID { get; set; }

}
