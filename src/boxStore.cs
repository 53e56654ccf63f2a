/*
 * This class is used to store and retrieve referenced data ids.
 */

public class boxStore : IUniqueId
{
    public string uniqueID { get; set; }

    /// <summary>
    /// 1 = free bronze box, 2 = battle box, 3 = lucky box
    /// </summary>
    public int typeID { get; set; }

    public int arena { get; set; }

    public int price { get; set; }

}
