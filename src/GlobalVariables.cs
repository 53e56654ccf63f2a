/*
 * One settings entry: a uniqueID key and an untyped Value.
 */
using UnityEngine;

public class GlobalVariables : IUniqueId
{
    public string uniqueID { get; set; }

    public object Value { get; set; }
}
