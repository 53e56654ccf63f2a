using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static definition of a commander/hero card; list-valued fields are stored as delimited strings
/// and split on demand through baseData.GetListFromValue.
/// </summary>
public class CommanderData : baseData
{
    /// <summary>
    /// position in card hand slot
    /// </summary>
    public int indexPos
    {
        get;
        set;
    }

    /// <summary>
    /// player entity instance id
    /// </summary>
    public string heroUnitInstanceID
    {
        get;
        set;
    }

    /// <summary>
    /// hero entity id
    /// </summary>
    public string specialUnitID
    {
        get;
        set;
    }

    /// <summary>
    /// hero special ability name
    /// </summary>
    public string energieMechanicID
    {
        get;
        set;
    }

    /// <summary>
    /// how fast does hero fill up his special spell
    /// </summary>
    public float heroPercentageFillupSpeed
    {
        get;
        set;
    }
    /// <summary>
    /// Read as a plain stored value; no method in this class applies it to
    /// heroPercentageFillupSpeed.
    /// </summary>
    public float heroPercentageLevelMultiplikator
    {
        get;
        set;
    }

    public string hero_name
    {
        get;
        set;
    }

    public string hero_desc
    {
        get;
        set;
    }

    public string energieMechanic_desc { get; set; }

    /// <summary>
    /// hero is enabled for use
    /// </summary>
    public bool bActive
    {
        get;
        set;
    }

    /// <summary>
    /// Serialized list of floats; read it through GetAllHeroCharges rather than parsing it
    /// directly.
    /// </summary>
    public string heroEnergyCharges
    {
        get;
        set;
    }

    /// <summary>
    /// Serialized list of ids split on ':'; read it through GetAllHeroUnitIds.
    /// </summary>
    public string heroUnitIdsPerStage
    {
        get;
        set;
    }
    public string lockedDisplayText
    {
        get;
        set;
    }

    public List<float> GetAllHeroCharges()
    {
        return GetListFromValue<float>(this.heroEnergyCharges);
    }

    public List<string> GetAllHeroUnitIds()
    {
        return GetListFromValue<string>(this.heroUnitIdsPerStage);
    }

    /// <summary>
    /// specialUnitID is parsed as a ':'-separated list, so it may hold more than one unit id.
    /// </summary>
    public List<string> GetHeroSpecialUnits()
    {
        return GetListFromValue<string>(this.specialUnitID);
    }

    public int arenaToUnlock { get; set; }
}
