/*
 * Every public method picks an event name and passes its values, in order, to one private helper.
 * The helper builds a single text line, appends it to the shared static list and writes it to the
 * log with a "[DDNA]" prefix. The class keeps no other state, and no call depends on another
 * having come first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Analytics front end for game events (clans, cards, matches, tutorial, levels, achievements,
/// chests). No analytics service is connected: each event is written to the log and kept in
/// RecordedEvents, in the order it was told.
/// </summary>
public static class AlmeliaDDNAManager
{
    /// <summary>
    /// Public and static; nothing in this class clears it, so it grows by one line per event for as
    /// long as the app runs.
    /// </summary>
    public static readonly List<string> RecordedEvents = new List<string>();

    private static void RecordEvent(string eventName, params object[] values)
    {
        // Joins the values with ", " inside parentheses: OnClanJoined("c7") records
        // "clanJoined(c7)", and OnMatchBegan, with no values, records "matchStarted()".
        string line = eventName + "(" + string.Join(", ", values) + ")";
        RecordedEvents.Add(line);
        Debug.Log("[DDNA] " + line);
    }

    public static void OnClanCreated(string clanID, string clanName, int clanIcon)
    {
        RecordEvent("clanCreated", clanID, clanName, clanIcon);
    }

    public static void OnClanJoined(string clanID)
    {
        RecordEvent("clanJoined", clanID);
    }

    public static void OnClanLeft(string clanID)
    {
        RecordEvent("clanLeft", clanID);
    }

    public static void OnCollectCardUpgrade(string cardID, int xpGained, int newCardLevel)
    {
        RecordEvent("cardUpgraded", cardID, xpGained, newCardLevel);
    }

    public static void PostBuyCardEvent(int cost, CardCollectionInfo cardInfo)
    {
        RecordEvent("cardBought", cardInfo.uniqueID, cardInfo.level, cardInfo.owned, cost);
    }

    public static void PostBuySpecialOffer(string specialOfferId)
    {
        RecordEvent("specialOfferBought", specialOfferId);
    }

    public static void OnMatchBegan()
    {
        RecordEvent("matchStarted");
    }

    public static void OnMatchEnded(int player1BattlePoints, int player2BattlePoints)
    {
        RecordEvent("matchEnded", player1BattlePoints, player2BattlePoints);
    }

    public static void OnTutorialMatchStarted(string matchId)
    {
        RecordEvent("tutorialMatchStarted", matchId);
    }

    public static void OnTutorialMatchEnded(string matchId, bool playerWon)
    {
        // The bool is turned into text, so the line ends in "True" or "False".
        RecordEvent("tutorialMatchEnded", matchId, playerWon);
    }

    public static void OnLevelUp(int newLevel)
    {
        RecordEvent("levelUp", newLevel);
    }

    public static void AchievementDataCollectorHandler_OnDataCollected()
    {
        RecordEvent("achievementDataCollected");
    }

    public static void AchievementDataCollectorHandler_OnAchievementCompleted(string achievementId, int step)
    {
        RecordEvent("achievementCompleted", achievementId, step);
    }

    public static void PostOpenChestEvent(int costSC, int costHC, luckyBoxInfo box)
    {
        // A box whose cards array is null is recorded with a card count of 0 instead of failing.
        int cardCount = box.cards == null ? 0 : box.cards.Length;
        RecordEvent("chestOpened", box.luckyBoxID, box.slotType, costSC, costHC, box.sc, box.hc, cardCount);
    }
}
