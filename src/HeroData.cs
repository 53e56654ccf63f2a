/*
 * MonoBehaviour holding uniqueID and specialUnitID as public serialized string fields.
 */
using UnityEngine;

public class HeroData : MonoBehaviour
{
    public string uniqueID;

    public string specialUnitID;
}
