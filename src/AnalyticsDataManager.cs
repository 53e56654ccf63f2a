/*
 * Collects per-match statistics for the local player and reports them when the match ends. Once
 * the level announces its players, Setup zeroes the counters, gives each card in the current hand
 * a play count of zero, and subscribes to the card-play, shooting and debug-menu events that
 * update the public fields. When the game state turns to Over, the counters are combined with
 * profile, score and match details into one LogEventRequest. A separate player-behavior summary
 * goes through BackendAPIWrapper. A match in which the debug menu was opened sends nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using Zaltavik;

public class AnalyticsDataManager : MonoBehaviour {

    public float TotalDamageDealt;
    public float TotalDamageFromBaseTowers;
    public float TotalDamageDealtToBaseTowers;
    /// <summary>
    /// Keyed by card ID from the current hand. It is created in Setup before HandleCardsPlayed is
    /// subscribed, so every counted play finds the dictionary.
    /// </summary>
    public Dictionary<string, int> TimesCardPlayed;
    /// <summary>
    /// Set by HandeDebugUIOpened and not cleared in this class; while it is true, getAndSendData
    /// returns before building any request.
    /// </summary>
    public bool DebugMenuOpened;
    

    void Awake () {
        Instance = this;
    }
    public string UniqueMatchId { get; set; }

    public static AnalyticsDataManager Instance;

    public void Start () {
        // Setup waits until the level reports its players, because it reads
        // Level.Instance.LocalPlayer to hook that player's shooting event.
        Level.Instance.OnPlayersCreated += Setup;
    }

    void Setup () {
		Level.Instance.OnGameStateChanged += HandleGameStateChanged;
        TotalDamageDealt = 0;
        TotalDamageFromBaseTowers = 0;
        TimesCardPlayed = new Dictionary<string, int>();
        
        // Null or empty IDs in the hand are skipped; an ID listed twice would make Dictionary.Add
        // throw ArgumentException.
        string[] playerDeck = GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.playerProfile.currentHand].unitIDs.ToArray();
        foreach (var cardID in playerDeck) {
            if (cardID != null && cardID != string.Empty) {
                TimesCardPlayed.Add(cardID, 0);
            }
        }
        Level.Instance.OnCardsPlayedSuccessfull += HandleCardsPlayed;
        Level.Instance.LocalPlayer.OnUnitShooting += HandleLocalPlayerUnitShooting;
        DebugGUI.Instance.OnDebugGUIOpened += HandeDebugUIOpened;
    }

    void HandeDebugUIOpened () {
        DebugMenuOpened = true;
    }

    /// <summary>
    /// Only shots from the local player's units arrive here. Each shot adds its damage to the
    /// total, and matching IDs also feed the two base-tower sums. For example, a 40-damage shot
    /// from ud_0_01 at a ud_7_01 target adds 40 to all three totals.
    /// </summary>
    void HandleLocalPlayerUnitShooting (Entity shootingUnit, Entity targetUnit, float damage, WeaponConfig ignoredConf) {

        TotalDamageDealt += damage;

        switch(shootingUnit.EntityId) {
            case "ud_0_01":
            case "ud_0_02":
            case "ud_7_01":
                TotalDamageFromBaseTowers += damage;
                break;
        }

        switch(targetUnit.EntityId) {
            case "ud_0_01":
            case "ud_0_02":
            case "ud_7_01":
                TotalDamageDealtToBaseTowers += damage;
                break;
        }
    }

    /// <summary>
    /// Deprecated
    /// </summary>
    /// <param name="damage"></param>
    /// <param name="selfDamage"></param>
    void HandleEnemyDamaged (float damage, bool selfDamage) {
        if (!selfDamage) {
            TotalDamageDealt += damage;
        }
    }

    void HandleCardsPlayed (List<string> cardIds, int level) {
        foreach (var cardId in cardIds) {
            // Cards outside the seeded hand are logged and not counted, so TimesCardPlayed keeps
            // exactly the hand's keys; CalculateTotalEnergyUsed looks each of them up in
            // unitsDictionary.
            if (TimesCardPlayed.ContainsKey(cardId)) {
                TimesCardPlayed[cardId]++;
            } else {
                Debug.LogWarning("Played card doesnt seem to be in PlayerDeck: " + cardId);
            }
        }
    }

	void HandleGameStateChanged(GameState state){
		if (state == GameState.Over) {
			getAndSendData ();
		}
	}
    
    void getAndSendData() {
        // Returning here skips the behavior request as well as the analytics event.
        if (DebugMenuOpened) {
            Debug.Log("Cheater");
            return;
        }

        int energyUsed = CalculateTotalEnergyUsed();

        // Elapsed match time: a GameTime of 180 with 45 left gives 135, which is truncated to an
        // int for the gametime attribute.
        float gameTime = Level.Instance.GameTime - Level.Instance.GameTimeLeft;

        PlayerSlot playerSlot = GameManager.Instance.PlayerFaction;

        Player playerA = Level.Instance.GetPlayerForSlot(playerSlot);
        ProfileData playerProfile = GlobalAppData.instance.playerProfile;
        Dictionary<string, int> LevelList = new Dictionary<string, int>();
        // Only hand entries found in the card collection get a level; the rest are left out of
        // playerhand.
        List<string> playerCardKeys = GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.playerProfile.currentHand].unitIDs;
		foreach (var deckEntryData in playerCardKeys){
			if(GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(deckEntryData)){
				int level = GlobalAppData.instance.playerProfile.cardCollection[deckEntryData].level;
				LevelList.Add(deckEntryData, level);
			}
		}
        // ===== Deck
		GSRequestData jsonData_PlayerDeckLevel = new GSRequestData();
		foreach(var pair in LevelList){
			// An int is never a generic type, so each entry takes the Add branch and is stored as
			// a plain number.
			if(pair.Value.GetType().IsGenericType){
				string jsonString = Zaltavik.JsonWrapper.SerializeObject(pair.Value);
				jsonData_PlayerDeckLevel.AddJSONStringAsObject(pair.Key, jsonString);
			}
			else{
				jsonData_PlayerDeckLevel.Add(pair.Key,pair.Value);
			}
		}



        GSRequestData jsonData_cardsPlayed = new GSRequestData();
        foreach (KeyValuePair<string, int> pair in TimesCardPlayed)
        {
            // The same branching as the deck block: every count is stored with Add, keyed by card
            // ID.
            if (pair.Value.GetType().IsGenericType)
            {
                string jsonString = Zaltavik.JsonWrapper.SerializeObject(pair.Value);
                jsonData_cardsPlayed.AddJSONStringAsObject(pair.Key, jsonString);
            }
            else
            {
                jsonData_cardsPlayed.Add(pair.Key, pair.Value);
            }
        }

		string HAC_c_playerName = GameManager.Instance.LocalPlayerUserName;
		// Scores are picked by slot. As Player1, the local score is Player1's points and the enemy
		// score is Player2's; as Player2 it is the reverse.
		int HAC_c_playerScore = playerSlot == PlayerSlot.Player1? Level.Instance.Player1.BattlePointsCount : Level.Instance.Player2.BattlePointsCount;
		int HAC_c_enemyScore = playerSlot == PlayerSlot.Player1? Level.Instance.Player2.BattlePointsCount : Level.Instance.Player1.BattlePointsCount;
		string HAC_c_matchID = this.UniqueMatchId;
		string HAC_c_map = GameManager.Instance.CurrentMatchConfig.GameMode.ToString();
		string HAC_c_heroId = playerA.HeroId;
		// 1 when the local player holds the Player1 slot, otherwise 0.
		int HAC_c_host = playerSlot == PlayerSlot.Player1? 1:0;
        int HAC_c_playerlevel = GlobalAppData.instance.GetPlayerLevelInfo().playerLevel;
        int HAC_c_arenalevel = playerProfile.arenaLevel;
        int HAC_c_trophies = playerProfile.trophies;
        string HAC_c_version = GameVersion.GetGameVersionString();
        string HAC_c_gametime = gameTime.ToString();
        int HAC_c_ismultiplayer = GameManager.IsSinglePlayer ? 0 : 1;
		int HAC_c_isCampaign = GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.SinglePlayer ? 1 : 0;
        string HAC_c_opname = GameManager.Instance.CurrentMatchConfig.EnemyInfo.Name;
        // The campaign flag, not GameManager.IsSinglePlayer, decides which match counter the
        // behavior request increments.
        sendPlayerBehaviorData(HAC_c_isCampaign == 1, HAC_c_playerScore, HAC_c_enemyScore);

		new LogEventRequest()
			.SetEventKey("CC_SendAnalyticsData")
			.SetEventAttribute("matchID", HAC_c_matchID)
			.SetEventAttribute("playerhand", jsonData_PlayerDeckLevel)
			.SetEventAttribute("playername", HAC_c_playerName)
			.SetEventAttribute("playerscore", HAC_c_playerScore)
			.SetEventAttribute("opponentscore", HAC_c_enemyScore)
			.SetEventAttribute("map", HAC_c_map)
			.SetEventAttribute("heroid", HAC_c_heroId)
			.SetEventAttribute("host", HAC_c_host)
			.SetEventAttribute("playerlevel", HAC_c_playerlevel)
			.SetEventAttribute("arenalevel", HAC_c_arenalevel)
			.SetEventAttribute("trophies", HAC_c_trophies)
			.SetEventAttribute("version", HAC_c_version)
			.SetEventAttribute("ismultiplayer", HAC_c_ismultiplayer)
			.SetEventAttribute("opponentname", HAC_c_opname)
			.SetEventAttribute("cardsplayed", jsonData_cardsPlayed)
			.SetEventAttribute("totaldamage", (int)TotalDamageDealt)
			.SetEventAttribute("basetowerdamage", (int)TotalDamageFromBaseTowers)
			.SetEventAttribute("damagetobasetowers", (int)TotalDamageDealtToBaseTowers)
			.SetEventAttribute("gametime", (int)gameTime)
			.SetEventAttribute("isCampaign", HAC_c_isCampaign)
			.SetEventAttribute("challengeID", GameManager.Instance.CurrentMatchConfig.ChallengeId)
			.SetEventAttribute("energieused", CalculateTotalEnergyUsed())
			.Send( ( response ) => {
        		if (!response.HasErrors)
				{
            		Debug.Log("Sending Analytics Data Sucessfull");
				}
				else
				{
					Debug.Log("Sending Analytics Data Failed");
				}

	    	});

    }
    
    /// <summary>
    /// Sums cost times plays over the hand: a 3-cost card played 4 times plus a 5-cost card played
    /// once gives 17. Each key must exist in unitsDictionary, or the indexer throws
    /// KeyNotFoundException.
    /// </summary>
    int CalculateTotalEnergyUsed () {
        int energy = 0;
        foreach (var card in TimesCardPlayed.Keys) {
            int cost = GlobalAppData.instance.unitsDictionary[card].cost;
            energy += cost * TimesCardPlayed[card];
        }
        return energy;
    }
    /// <summary>
    /// for every match played, send it to the matchesPlayed thing in the for the entitySO
    /// </summary>
    void sendPlayerBehaviorData(bool isSingleplayer, int playerScore, int enemyScore){
		PlayerBehaviorRequest PBR = new PlayerBehaviorRequest();
		if(isSingleplayer){
			PBR.matchesPlayedSP = 1;
		}else{
			PBR.matchesPlayedMP = 1;
		}

		if(playerScore > enemyScore){
			PBR.matchResult = 1;
		}else if(playerScore < enemyScore){
			PBR.matchResult = -1;
		}
		BackendAPIWrapper.SendPlayerBehaviorData(PBR);
    }
}
