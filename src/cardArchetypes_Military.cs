/*
 * Serializable record carrying only a uniqueID string property.
 */
using System;

[Serializable]
public class cardArchetypes_Military
{
    public string uniqueID
    {
        get;
        set;
    }
}
