/*
 * Serializable tutorial record keyed by uniqueID, with string and button ids.
 */
using System;

[Serializable]
public class ConditionalTutorialData : IUniqueId
{
    public string uniqueID { get; set; }
    public string stringID { get; set; }
    public string buttonID { get; set; }
}
