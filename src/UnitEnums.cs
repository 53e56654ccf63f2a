using System;

// Enums of entities, units, weapons and their effects.

public enum EntityActionState
{
    Idle,
    Moving,
    StartMoving,
    StopMoving,
    Attacking,
    HeldByPlayer,
    Deploying,
    Hide,
    Unhide,
    RecoveringAfterSwitch
}

public enum AnimatorState
{
    Idle,
    Moving
}

/// <summary>
/// Combined into target filters; the names are also layer names.
/// </summary>
[Flags]
public enum UnitType
{
    None = 0,
    Ground = 1,
    Air = 2,
    Building = 4
}

/// <summary>
/// Data lists several names separated by ':', which are combined.
/// </summary>
[Flags]
public enum AttackType
{
    None = 0,
    Continuous = 1,
    Increasing = 2,
    Suicidal = 4,
    ExitMinion = 8
}

public enum WeaponType
{
    None,
    Primary,
    Secondary
}

public enum EntityType
{
    Healthpoints,
    Base,
    Spell
}

/// <summary>
/// Kinds of pooled objects.
/// </summary>
public enum EntityTypes
{
    Projectiles
}

public enum CardType
{
    None,
    Normal
}

public enum WeaponTargetType
{
    EnemyUnits,
    OwnUnits
}

public enum TargetFilterType
{
    AllowOnly,
    Exclude
}

public enum WeaponEffectType
{
    Damage,
    Heal,
    HealDamage
}

public enum AttackActivationType
{
    Always,
    OnDamageTaken,
    DamageTakenOrTowerDestroyed,
    OnBaseTurretDestroyed
}

public enum AttackIconType
{
    Building,
    Ground,
    Air,
    AirAndGround
}

/// <summary>
/// Signed per side: the conquer bar moves by the owner's value times the speed.
/// </summary>
public enum OwnerType
{
    NoOne = 0,
    LocalPlayer = 1,
    OtherPlayer = -1
}

public enum OccupationType
{
    NoOne,
    LocalPlayer,
    OtherPlayer,
    Both
}

/// <summary>
/// Player1 and Player2 have PlayerSlot's values, as a slot is cast to a MaterialTarget.
/// </summary>
public enum MaterialTarget
{
    Player1 = (int)PlayerSlot.Player1,
    Player2 = (int)PlayerSlot.Player2,
    Neutral = (int)PlayerSlot.Neutral,
    Ghost,
    HitEffect
}

public enum SoundId
{
    Move,
    Fly
}

public enum PrefabId
{
    SpawnEffect,
    DeathEffect,
    DoTEffect
}

public enum DropZoneType
{
    SetToVictorOnSwitchPlayer,
    UnlockForSpecificVictorOnSwitchPlayer,
    AddSpecificVictorOnSwitchPlayer
}

public enum ControlledSilo
{
    Left,
    Right,
    None
}

public enum DestroyBehaviourType
{
    DestroyUnit,
    SwitchSide,
    Suicide,
    ShakeCamera,
    SpawnUnits,
    DealDamage
}

public enum LinkedEntitiesActions
{
    MatchPlayerSideWithLinkedEntities
}
