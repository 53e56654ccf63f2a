/*
 * Exchanges each player's match setup data before a match starts. In multiplayer, each client
 * sends its level, hero, name, arena level, trophies and clan to all clients by Photon RPC, and
 * the master client also sends the game mode and a match id. Each handler stores the value and
 * increments a counter. TestIfEverythingSynced calls GameManager.HandleLevelLoaded once, after
 * every counter reaches its target and the level has finished loading, whichever happens last. In
 * single player, the values are filled in locally and the level-load event calls HandleLevelLoaded
 * directly.
 */
using UnityEngine;
using Photon;
using System;

public class MatchPhotonHandler : PunBehaviour 
{
    /// <summary>
    /// Counts of received RPCs for each kind. With two players, each count is expected to reach 2,
    /// except GameModeSynced, which a non-master client expects to reach 1.
    /// </summary>
    private int ArenaLevelsSynced = 0;
    private int PlayerLevelsSynced = 0;
    private int PlayerNamesSynced = 0;
    private int PlayerHeroIdsSynced = 0;
    private int GameModeSynced = 0;
    private int TrophiesSynced = 0;

    /// <summary>
    /// LevelLoaded is set when Level init finishes in multiplayer. AlreadyHandledSync stops
    /// HandleLevelLoaded from running a second time.
    /// </summary>
    private bool LevelLoaded = false;
    private bool AlreadyHandledSync = false;
    private int ClanSynced = 0;

    public void OnPhotonSerializeView(PhotonStream steam, PhotonMessageInfo info)
    {
    }

    void Start()
    {
       // Unsubscribed in OnDestroy.
       Level.Instance.OnInitFinished += HandleLevelLoadFinsished;

        SyncPlayerLevelAndHero();

        SyncPlayerName();

        SyncArenaInfo();

        SyncTrophies();

        SyncClanName();

        CreateAndSyncUniqueMatchId();
    }



    private void SyncClanName()
    {
        if (GameManager.IsMultiplayer)
        {
            // When the player has no clan info, an empty name and emblem 0 are sent.
            string playerClanName = string.Empty;
            int playerClanEmblem = 0;

            if(GlobalAppData.instance.PlayerClanInfo != null)
            {
                playerClanName = GlobalAppData.instance.PlayerClanInfo.ClanName;
                playerClanEmblem = GlobalAppData.instance.PlayerClanInfo.ClanEmblemId;
            }

            // PhotonTargets.All includes the sender, so each client's own call also counts toward
            // ClanSynced.
            photonView.RPC("RPCSyncClan", PhotonTargets.All, GameManager.Instance.PlayerFaction, playerClanName, playerClanEmblem);
        }
        else
        {
            GameManager.Instance.LocalPlayerUserName = GlobalAppData.instance.playerProfile.username;
            ClanInfo info = new ClanInfo();
            // The AI opponent is shown with a localized no-clan name and emblem -1.
            info.ClanName= StringUtility.GetLocalizedString("ingame_noClan");
            info.ClanEmblemId = -1;

            GameManager.Instance.CurrentMatchConfig.EnemyInfo.ClanInfo = info;
        }
    }

    [PunRPC]
    public void RPCSyncClan(PlayerSlot playerFaction, string clanName, int clanEmblemId)
    {
        // Only the opponent's clan is stored; the client's own echo is just counted.
        if (playerFaction != GameManager.Instance.PlayerFaction)
        {
            ClanInfo info = new ClanInfo();
            info.ClanName = clanName;
            info.ClanEmblemId = clanEmblemId;

            GameManager.Instance.CurrentMatchConfig.EnemyInfo.ClanInfo = info;
        }

        ClanSynced++;
        TestIfEverythingSynced();
    }

    private void SyncTrophies()
    {
        // do not sync vom gamesparks....we get already trophies from gamesparks.
        if (GameManager.IsMultiplayer)
        {
            // Sends the sender's master flag so that receivers can tell their own echo apart from
            // the opponent's message.
            photonView.RPC("RPCSyncTrophies", PhotonTargets.All, PhotonNetwork.isMasterClient,
            GlobalAppData.instance.playerProfile.trophies);
        }
        else
        {
            // Uses the matched NPC's trophies, or 0 when there is no NPC.
            GameManager.Instance.CurrentMatchConfig.EnemyInfo.Trophies = (GameManager.Instance.MatchedNPC != null) ? GameManager.Instance.MatchedNPC.Trophies : 0;
        }
    }

    [PunRPC]
    void RPCSyncTrophies(bool isHost, int trophies)
    {
        // With two players exactly one is master, so a flag that differs from the local one means
        // the message came from the opponent.
        if (PhotonNetwork.isMasterClient != isHost)
        {
            GameManager.Instance.CurrentMatchConfig.EnemyInfo.Trophies = trophies;
        }

        TrophiesSynced++;
        TestIfEverythingSynced();
    }


    private void CreateAndSyncUniqueMatchId()
    {
        if (GameManager.IsMultiplayer)
        {
            // sync from master client.
            if (PhotonNetwork.isMasterClient)
            {
                // Only the master creates the id; the other client receives it by RPC.
                string uniqueMatchId = CraeteUniqueMatchId();
                // set for master client
                AnalyticsDataManager.Instance.UniqueMatchId = uniqueMatchId;
                

                // This call also reaches the master, which ignores it because its id is already
                // set. It is not counted toward TestIfEverythingSynced.
                photonView.RPC("RPCSyncUniqueMatchId", PhotonTargets.All, uniqueMatchId);
             
            }
        }
        else // create for singleplayer match
        {
            string uniqueMatchId = CraeteUniqueMatchId();
            AnalyticsDataManager.Instance.UniqueMatchId = uniqueMatchId;
        }
    }

    private static string CraeteUniqueMatchId()
    {
        // The id is the seconds since the Unix epoch followed by the user id, so 1500000000
        // seconds and user abc give 1500000000abc.
        int secondsSinceEpoch = (int)(DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1))).TotalSeconds;


       string uniqueMatchId = secondsSinceEpoch.ToString() + GlobalAppData.instance.playerProfile.userID;

        return uniqueMatchId;

    }

    [PunRPC]
    void RPCSyncUniqueMatchId(string matchId)
    {
        // The master set its id before sending, so only the other client takes the received value.
        if (PhotonNetwork.isMasterClient == false)
        {
            AnalyticsDataManager.Instance.UniqueMatchId = matchId;
        }
    }

    private void SyncArenaInfo()
    {
        if (GameManager.IsMultiplayer)
        {
            // Every client sends its arena level, and RPCSyncArenaLevel keeps the highest one.
            photonView.RPC("RPCSyncArenaLevel", PhotonTargets.All, GlobalAppData.instance.getArenaLevel());

            if (PhotonNetwork.isMasterClient)
            {
                // Only the master decides the game mode.
                photonView.RPC("RPCSyncGameMode", PhotonTargets.All, GameManager.Instance.CurrentMatchConfig.GameMode);
            }

        }
        else
        {
            // Campaign matches use the campaign level in place of the player's own arena level.
            if (GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Campaign)
            {
                Level.Instance.SyncedArenaLevel = GameManager.Instance.CurrentMatchConfig.Campaignlevel;
            }
            else
            {
                Level.Instance.SyncedArenaLevel = GlobalAppData.instance.getArenaLevel();
            }
            
        }
    }

    [PunRPC]
    void RPCSyncArenaLevel(int level)
    {
        // Keeps the maximum, so receiving 3 and then 5 leaves 5, and receiving 5 and then 3 also
        // leaves 5.
        if(Level.Instance.SyncedArenaLevel < level)
        {
            Level.Instance.SetSyncedArenaLevel(level);
        }

        ArenaLevelsSynced++;
        TestIfEverythingSynced();
    }

    [PunRPC]
    void RPCSyncGameMode(GameMode syncedGameMode)
    {
        // The master's own echo is neither applied nor counted, which matches
        // TestIfEverythingSynced treating game mode as already synced on the master.
        if (!PhotonNetwork.isMasterClient)
        {
            GameManager.Instance.CurrentMatchConfig.GameMode = syncedGameMode;
            GameModeSynced++;
            TestIfEverythingSynced();
        }
    }

    private void SyncPlayerName()
    {
        if (GameManager.IsMultiplayer)
        {
            photonView.RPC("RPCSyncPlayerName", PhotonTargets.All, GameManager.Instance.PlayerFaction, GlobalAppData.instance.playerProfile.username);
        }
        else
        {
            GameManager.Instance.LocalPlayerUserName = GlobalAppData.instance.playerProfile.username;
            // The AI opponent gets a fixed name.
            GameManager.Instance.CurrentMatchConfig.EnemyInfo.Name = "AINormal";
        }
    }

    [PunRPC]
    public void RPCSyncPlayerName(PlayerSlot playerFaction, string name)
    {
        // The client's own echo sets the local username, and the other faction's name goes into
        // the enemy info.
        if (playerFaction == GameManager.Instance.PlayerFaction)
        {
            GameManager.Instance.LocalPlayerUserName = name;
        }
        else
        {
            GameManager.Instance.CurrentMatchConfig.EnemyInfo.Name = name;
        }

        PlayerNamesSynced++;
        TestIfEverythingSynced();
    }

    private void SyncPlayerLevelAndHero()
    {
        if (GameManager.IsMultiplayer)
        {
            // The hero sent is the general of the selected hand, so currentHand must be a valid
            // index into hands.
            photonView.RPC("RPCSyncPlayerLevel", PhotonTargets.All, GameManager.Instance.PlayerFaction, GlobalAppData.instance.GetPlayerLevelInfo().playerLevel);

            int currentHand = GlobalAppData.instance.playerProfile.currentHand;
            photonView.RPC("RPCSyncPlayerHeroId", PhotonTargets.All, GameManager.Instance.PlayerFaction, GlobalAppData.instance.playerProfile.hands[currentHand].generalID);
        }
        else
        {
            // In single player only the local player's level is set here; no hero id is set.
            Level.Instance.SetPlayerLevel(GameManager.Instance.PlayerFaction, GlobalAppData.instance.GetPlayerLevelInfo().playerLevel);
        }
    }

    [PunRPC]
    public void RPCSyncPlayerLevel(PlayerSlot playerFaction, int level)
    {
        // Both factions are stored, including the local one from its own echo.
        Level.Instance.SetPlayerLevel(playerFaction, level);

        PlayerLevelsSynced++;
        TestIfEverythingSynced();
    }

    [PunRPC]
    public void RPCSyncPlayerHeroId(PlayerSlot playerFaction, string heroId)
    {
        Debug.Log("Received heroId: " + heroId + " for pklayer faction: " + playerFaction);
        Level.Instance.SetPlayerHeroId(playerFaction, heroId);
        PlayerHeroIdsSynced++;

        TestIfEverythingSynced();
    }

    private void TestIfEverythingSynced()
    {
        bool arenaLevelsAreSynced = ArenaLevelsSynced == 2;
        bool playernameAreSynced = PlayerNamesSynced == 2;
        bool playerLevelsAreSynced = PlayerLevelsSynced == 2;
        bool playerHeroIdsAreSynced = PlayerHeroIdsSynced == 2;
        // The master never counts a game-mode RPC, so it treats game mode as synced.
        bool gamemodeIsSynced = (PhotonNetwork.isMasterClient) ? true : GameModeSynced == 1;
        bool playerClanInfoAreSynced = ClanSynced == 2;

        if (arenaLevelsAreSynced && playernameAreSynced && playerLevelsAreSynced && playerHeroIdsAreSynced && gamemodeIsSynced && playerClanInfoAreSynced)
        {
            Debug.Log("Everything synced");
            // If the sync finishes before the level loads, HandleLevelLoadFinsished calls this
            // again later. The flag makes sure the handler still runs only once.
            if (LevelLoaded && !AlreadyHandledSync)
            {
                AlreadyHandledSync = true;
                GameManager.Instance.HandleLevelLoaded();
            }

        }
    }



    public void OnDestroy()
    {
        Level.Instance.OnInitFinished -= HandleLevelLoadFinsished;
    }

    private void HandleLevelLoadFinsished()
    {
        // Multiplayer waits for the sync to finish, while single player continues at once.
        if (GameManager.IsMultiplayer)
        {
            LevelLoaded = true;
            TestIfEverythingSynced();
        }
        else
        {
            if(GameManager.Instance != null)
            {
                GameManager.Instance.HandleLevelLoaded();
            }
        }
    }

  

    

}
