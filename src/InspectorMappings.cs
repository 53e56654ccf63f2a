using System;
using System.Collections.Generic;
using UnityEngine;

// Rows of inspector lists that map a key to values.

/// <summary>
/// Which of the entity's stat mods an aura applies, and to what.
/// </summary>
[Serializable]
public class StatModTargetIndexMapping
{
    public StatModTargetType StatModTarget;
    public int StatModIndex;
}

[Serializable]
public class GameModeToActivationTypeMapping
{
    public GameMode GameMode;
    public AttackActivationType ActivationType;
}

/// <summary>
/// The medal objects shown for one level.
/// </summary>
[Serializable]
public class MedalsGOMapping
{
    public List<GameObject> MedalGOs;
}

[Serializable]
public class InitialWaypointsForPlayer
{
    public PlayerSlot PlayerSlot;
    public List<Waypoint> InitialPathWaypoints;
}

/// <summary>
/// The materials a renderer gets for each material target.
/// </summary>
[Serializable]
public class MaterialsForRendererDefintion
{
    [Serializable]
    public class MaterialsForTarget
    {
        public MaterialTarget PlayerId;
        public List<Material> Materials;
    }

    public Renderer TargetRenderer;
    public List<MaterialsForTarget> MaterialsPerPlayer;
}

[Serializable]
public class StringToGameObjectMapping
{
    public string Key;
    public GameObject GameObject;
}
