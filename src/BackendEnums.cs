// Enums of login, backend, store and news.

/// <summary>
/// Stored in PlayerPrefs as its number.
/// </summary>
public enum LoginMethodType
{
    None = 0,
    Device = 1,
    Social = 2
}

/// <summary>
/// S_OK: no error given; E_Success: the login succeeded.
/// </summary>
public enum LoginErrorType
{
    S_OK,
    E_Success,
    E_SwitchAccount
}

public enum BackendErrorCode
{
    S_OK,
    E_LoginFailed
}

/// <summary>
/// versionConfig.server holds its number.
/// </summary>
public enum ServerType
{
    Live = 0,
    Review = 1,
    Trailer = 2
}

public enum SocialServiceType
{
    GooglePlay,
    GameCenter,
    Facebook
}

/// <summary>
/// The store's currency icons are indexed by its number.
/// </summary>
public enum CurrencyType
{
    SoftCurrency = 0,
    HardCurrency = 1,
    XP = 2,
    Medals = 3,
    Nothing = 4
}

/// <summary>
/// Sent to the backend as its number.
/// </summary>
public enum PlayerSearchType
{
    ByID = 0,
    ByName = 1
}

public enum RewardType
{
    SoftCurrency,
    LootBox
}

public enum NewsItemType
{
    NewsEntry,
    ClanChatMesasge,
    ClanCardGift,
    ClanFriendlyBattleRequest
}

/// <summary>
/// Indexes the friendly battle info texts.
/// </summary>
public enum FriendBattleStatus
{
    WaitingForPlayer = 0,
    CurrentlyPlaying = 1,
    Finished = 2,
    Cancelled = 3
}

/// <summary>
/// Stored in PlayerPrefs as its number; the options dropdown lists them in this order.
/// </summary>
public enum LanguageCode
{
    EN = 0,
    DE = 1,
    FR = 2,
    IT = 3,
    ES = 4,
    RU = 5
}
