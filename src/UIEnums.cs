// Enums of the in-game and menu UI settings.

public enum HPBarShowType
{
    OnDeploy,
    OnDamage
}

/// <summary>
/// With FadeOut the self destruct animation removes the health bar.
/// </summary>
public enum HPBarDestroyType
{
    Remove,
    FadeOut
}

public enum SpawnViewType
{
    Animation
}

public enum ShootAudioType
{
    StartContinuousStop
}

public enum MoveTextureCondition
{
    Always,
    OnEntityMove
}

public enum DynamicUIElementType
{
    HealthBar,
    DeployTimer,
    EnergyPoints,
    ConquerBar,
    Indicator,
    Hangar,
    UnitInfo
}

public enum SizeAdjustType
{
    Horizontal,
    Vertical,
    All,
    None
}

/// <summary>
/// Horizontal and Vertical are RectTransform.Axis + 1.
/// </summary>
public enum ControlledAxis
{
    Neither = 0,
    Horizontal = 1,
    Vertical = 2
}

/// <summary>
/// Which side a HUD element shows: this device's player or the opponent.
/// </summary>
public enum PlayerClientType
{
    Local,
    Opponent
}

public enum TalkingHeadType
{
    Cara,
    InstructorBot
}

public enum ContentHorizontalPosition
{
    Left
}

public enum DialogBoxPosition
{
    Center,
    SpecifiedUIPos
}
