// Enums of stat mods and hero energy.

public enum StatModType
{
    None,
    Permanent,
    Timed,
    Ticking
}

/// <summary>
/// Additional mods are summed before multiplicative ones apply.
/// </summary>
public enum StatModInfluenceType
{
    Additional,
    Multiplicative
}

public enum InfluenceTarget
{
    Self,
    Player
}

public enum StatModOverrideType
{
    Replace,
    ResetLifeTime
}

public enum OriginType
{
    Undefined,
    Behaviour,
    Player,
    WeaponEffect
}

public enum AddType
{
    OnPlayerChange,
    OnDeploymentFinished
}

public enum SatModModifyType
{
    Add,
    Remove
}

public enum StatModTargetType
{
    AttackHandlers,
    Model
}

public enum FillUpType
{
    ByAmount,
    ByGenSpeed,
    ByRelativeAmount
}
