using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A level's set-up of one player: slot, energy, base buildings and drop zones. PlayerId is the
/// slot's name.
/// </summary>
[Serializable]
public class PlayerConfig
{
    public PlayerSlot Slot;
    public PlayerType Type;
    public string PlayerId;
    public float EnergyGenSpeedBase;
    public float MaxHeroEnergy;
    public int MaxEnergyPoints;
    public List<BaseBuildingPosition> BaseBuildingPositions;
    public List<DropZoneDefinition> DropZones;
}

/// <summary>
/// Where a base building (EntityId, e.g. "ud_0_01") stands; Id names its DropZoneDefinition.
/// </summary>
[Serializable]
public class BaseBuildingPosition
{
    public string Id;
    public string EntityId;
    public Transform Location;
    public List<StringToStringMapping> AdditionalDataCollection;
    public List<string> PlayerSideEntityDependencies;
}

/// <summary>
/// The drop zones that belong to a base building position, or to the "dropblock" entry.
/// </summary>
[Serializable]
public class DropZoneDefinition
{
    public string Id;
    public List<DropZone> LinkedDropZones;
}
