// Enums of the AI opponent. The unit status is parsed from unitData.AIInfo.

public enum UnitStatus
{
    Normal = 0,
    Attacking = 1,
    Spawning = 2,
    Tank = 3,
    SlowSpell = 4,
    Defence,
    Spell,
    AttackSpell,
    None
}

public enum Lane
{
    left,
    middle,
    right
}

/// <summary>
/// Map areas; an entity standing in several has them combined.
/// </summary>
[System.Flags]
public enum AreaPosition
{
    None = 0,
    LeftLane = 1,
    MiddleLane = 2,
    RightLane = 4,
    Center = 8
}

public enum UnitSpawnType
{
    attack,
    defence,
    spawn,
    normal,
    plattformDefence
}

public enum Dropzone
{
    start
}
