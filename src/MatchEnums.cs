// Enums of the match, its players and its modes.

/// <summary>
/// Player1 and Player2 are 0 and 1: slots index Level.Players and 1 - slot gives the enemy.
/// </summary>
public enum PlayerSlot
{
    Player1 = 0,
    Player2 = 1,
    Neutral = 2
}

public enum PlayerType
{
    Human,
    AI
}

public enum GameState
{
    WaitingForPlayers,
    Running,
    Overtime,
    Reconnect,
    Over
}

/// <summary>
/// The friendly battle popup picks Siege, Domination and Conquest as its selected index + 1.
/// </summary>
public enum GameMode
{
    Random = 0,
    Siege = 1,
    Domination = 2,
    Conquest = 3
}

/// <summary>
/// Missions run as Campaign; SinglePlayer names the same mode.
/// </summary>
public enum MatchMode
{
    Campaign,
    PvP,
    SinglePlayer = Campaign
}

/// <summary>
/// Sent to the backend as its number.
/// </summary>
public enum MatchType
{
    SinglePlayer = 0,
    MultiPlayer = 1,
    MultiplayerVsNPC = 2,
    Challenge = 3
}

/// <summary>
/// Sent to the backend as its number (the "win" field).
/// </summary>
public enum MatchResultType
{
    Win = 0,
    Lose = 1,
    Draw = 2,
    Broken = 3,
    EnemyLeftMatch = 4
}

public enum MatchConditionType
{
    Never,
    Always,
    PlayerBaseDestroyed,
    PlayersEqualAmountOfBunkers,
    PlayersEqualAmountOfConqueredTowers,
    PlayerHasMoreBunkers,
    PlayerHasMoreConqueredTowers,
    PlayerOwnsAmountOfConqueredTowers,
    BothPlayersLessThanAmountConqueredTowers,
    BothPlayersEqualBattlePoints
}

public enum MatchmakingType
{
    Random,
    ByTrophyRanking,
    MatchForChallenge,
    MatchWithFriend
}

/// <summary>
/// The name is the room property and lobby filter value.
/// </summary>
public enum MatchmakingGroup
{
    Default,
    Challenge
}

public enum PhotonConnectionStatus
{
    Disconnected,
    Connected,
    ConnectionFailed
}

public enum BattlePointCalculatorType
{
}
