// Tests of the deck screen (switch hand, swap a card into the hand), commander select, card info, card upgrade, the
// player profile and the arena overview, arena-up and level-up popups: the host's scenes from the splash scene on,
// through the frame loop, against the game's server stand-in started in-process.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class MenuDeckTests : ProgramTestBase
{
    /// <summary>
    /// Tests in the "Engine" collection run one after another under xUnit, so they can share the
    /// static engine, singletons and the in-process server; the prefix is handed to
    /// ProgramTestBase.
    /// </summary>
    public MenuDeckTests() : base("deck-tests-") { }

    /// <summary>Once the splash is done (the new player is sent to the first tutorial mission), no other save is running.</summary>
    /// <summary>A new player of this device, given on the server a name, the finished tutorial and what setup
    /// changes, starts again and reaches the menu.</summary>
    ProfileData StartAtTheMenu(Action<ProfileData> setup = null, string name = "Tester")
    {
        // The setup callback edits the profile stored on the server before the program starts, so
        // the client first sees the changed data when it loads the profile at start-up.
        MakePlayer(name, setup);

        StartProgram();
        // The wait needs both conditions: the name shows the profile has loaded, and an
        // instantiated DeckCard shows the deck screen has built its collection list.
        Assert.True(RunUntil(() => TextAt("Profile/Name") == name && Find("DeckScreen/Cards/DeckCard(Clone)") != null));
        // The extra frames let popups opened at menu entry (arena-up, new commander) finish
        // appearing before the caller checks for them.
        RunFrames(20);
        // Returns the client's copy of the profile, not the server's; ServerProfile reads the
        // stored one.
        return GlobalAppData.instance.playerProfile;
    }

    [Fact]
    public void SwitchToTheSecondHandAndSwapACardIntoItWhichIsSavedToTheServer()
    {
        // Taking ud_8 out of the second hand leaves that hand one card short and puts ud_8 in the
        // collection list, where the swap below picks it up.
        StartAtTheMenu(p => p.hands[1].unitIDs.Remove("ud_8"));
        Click("DeckScreen/Decks");
        Click("DeckSelectPopup/Deck2");
        // Choosing Deck2 only changes the popup's own number; the deck screen keeps its old hand
        // until Select is clicked.
        Assert.Equal("02", TextAt("DeckSelectPopup/DeckNumber"));
        Click("DeckSelectPopup/Select");
        Assert.Equal("02", TextAt("DeckScreen/Decks/DeckNumber"));
        // Two frames let the deck screen rebuild its collection for the newly chosen hand before a
        // child is picked by index.
        RunFrames(2);

        // The collection, by arena, holds what is not in the hand: ud_9, ud_1_01, ud_3_04, ud_2_02 (arena 1), ud_8 (arena 2).
        InputSimulator.Click(Find("DeckScreen/Cards").transform.GetChild(4).gameObject);
        Assert.Equal("Mech", TextAt("CardInfoPopup/Name"));
        Click("CardInfoPopup/Select");
        Assert.NotNull(Find("DeckScreen/SelectedCard"));
        // While a card waits for a slot, the collection list is removed and the selected card is
        // shown in its place.
        Assert.Null(Find("DeckScreen/Cards"));
        // Card4 is the fourth slot, index 3 of the hand's unitIDs, which the wait below reads.
        Click("DeckScreen/Hand/Card4");
        Assert.Null(Find("DeckScreen/SelectedCard"));
        // The swap reaches the server asynchronously, so the check polls the stored profile until
        // hand index 1 holds ud_8 in that slot.
        Assert.True(RunUntil(() => ServerProfile().hands[1].unitIDs[3] == "ud_8"));

        ProfileData saved = ServerProfile();
        Assert.Equal(1, saved.currentHand);
        // The card that was in Card4 leaves hand 2 only; hand 1 still holds ud_4 in the same slot,
        // so hands do not share their lists.
        Assert.DoesNotContain("ud_4", saved.hands[1].unitIDs);
        Assert.Equal("ud_4", saved.hands[0].unitIDs[3]);
    }

    [Fact]
    public void OnlyTheSlotAfterTheLastHandCreatesANewHandCopiedFromTheChosenOne()
    {
        // Changing hand 3's first card makes the new hand's copy recognisable by its first entry.
        StartAtTheMenu(p => p.hands[2].unitIDs[0] = "ud_9");
        Click("DeckScreen/Decks");
        // The player starts with three hands, so there is no NewDeck3; NewDeck4 is the only
        // enabled slot, right after the last hand, and NewDeck5 is disabled.
        Assert.Null(Find("DeckSelectPopup/NewDeck3"));
        Assert.True(Find("DeckSelectPopup/NewDeck4").GetComponent<Button>().interactable);
        Assert.False(Find("DeckSelectPopup/NewDeck5").GetComponent<Button>().interactable);
        // Deck3 is chosen before NewDeck4, so the new hand is copied from hand 3; its ud_9 shows
        // up in hands[3] below.
        Click("DeckSelectPopup/Deck3");
        Click("DeckSelectPopup/NewDeck4");
        Assert.Equal("04", TextAt("DeckSelectPopup/DeckNumber"));
        Click("DeckSelectPopup/Select");
        Assert.Equal("04", TextAt("DeckScreen/Decks/DeckNumber"));
        Assert.True(RunUntil(() => ServerProfile().hands.Count == 4));
        Assert.Equal("ud_9", ServerProfile().hands[3].unitIDs[0]);
        // currentHand is zero-based: index 3 is the hand shown as "04".
        Assert.Equal(3, ServerProfile().currentHand);
    }

    [Fact]
    public void CommanderSelectGivesTheHandAnotherCommanderAndItsSpecialUnit()
    {
        // Adding cd_0_002 to the collection is what makes the first other commander in the select
        // list choosable.
        StartAtTheMenu(p => p.CommanderCollection.Add("cd_0_002"));
        Click("DeckScreen/Hand/Commander");
        // The starting hand's commander is cd_0_001.
        Assert.Equal(StringUtility.GetLocalizedString("cd_0_001_name"), TextAt("CommanderInfoPopup/Name"));
        Click("CommanderInfoPopup/Change");
        Assert.Null(Find("CommanderInfoPopup"));
        // The hand's own commander is not offered, the five others are.
        Assert.Equal(5, Find("SelectCommanderPopup/Commanders").transform.childCount);
        // Find returns the first instantiated card, which here is cd_0_002.
        Click("SelectCommanderPopup/Commanders/CommanderCard(Clone)");
        Assert.Null(Find("SelectCommanderPopup"));
        Assert.Equal(StringUtility.GetLocalizedString("cd_0_002_name"), TextAt("DeckScreen/Hand/CommanderName"));
        // Changing the commander also changes the hand's special unit; the wait covers the
        // asynchronous save.
        Assert.True(RunUntil(() => ServerProfile().hands[0].specialUnitID == "ud_8"));
        Assert.Equal("cd_0_002", ServerProfile().hands[0].generalID);
    }

    [Fact]
    public void CommanderNotInTheCollectionIsLockedAndCannotBeChosen()
    {
        StartAtTheMenu();
        Click("DeckScreen/Hand/Commander");
        Click("CommanderInfoPopup/Change");
        // With the default collection, the first card offered is a commander the player does not
        // own.
        Click("SelectCommanderPopup/Commanders/CommanderCard(Clone)");
        // The frames give a click that was wrongly accepted time to close the popup or save, so
        // the checks below would catch it.
        RunFrames(10);
        Assert.NotNull(Find("SelectCommanderPopup"));
        Assert.Equal("cd_0_001", ServerProfile().hands[0].generalID);
    }

    [Fact]
    public void NewlyUnlockedCommanderIsShownOnceWhenTheMenuOpens()
    {
        // A NewCommanderId on the server makes the menu open NewCommanderPopup for that commander
        // as it starts.
        StartAtTheMenu(p => { p.CommanderCollection.Add("cd_0_002"); p.NewCommanderId = "cd_0_002"; });
        Assert.Equal(StringUtility.GetLocalizedString("cd_0_002_name"), TextAt("NewCommanderPopup/Name"));
        Assert.True(UIManager.instance.bShowingCommanderPopup);
        Click("NewCommanderPopup/Change");
        Assert.Null(Find("NewCommanderPopup"));
        Assert.False(UIManager.instance.bShowingCommanderPopup);
        // Closing the popup clears NewCommanderId on the server to an empty string, so the next
        // start does not show the popup again.
        Assert.True(RunUntil(() => ServerProfile().NewCommanderId == ""));
    }

    [Fact]
    public void CardInfoShowsTheCardsStatsAndItsUpgradeCost()
    {
        StartAtTheMenu();
        // Card2 is the second hand slot, holding ud_2.
        Click("DeckScreen/Hand/Card2");
        Assert.Equal("Tank", TextAt("CardInfoPopup/Name"));
        Assert.Equal("Common", TextAt("CardInfoPopup/Rarity/Text"));
        Assert.Equal("600", TextAt("CardInfoPopup/Stats/Health/Value"));
        Assert.Equal("0.8", TextAt("CardInfoPopup/Stats/Speed/Value"));
        Assert.Equal("Tank gun", TextAt("CardInfoPopup/Weapon1/Name"));
        Assert.Equal("80", TextAt("CardInfoPopup/Weapon1/Damage/Value"));
        // A card with a single weapon has no Weapon2 object at all, rather than an empty one.
        Assert.Null(Find("CardInfoPopup/Weapon2"));
        // The 3 cards and 40 coins are the level 1 upgrade cost of ud_2 that the other upgrade
        // tests rely on.
        Assert.Equal("3", TextAt("CardInfoPopup/Upgrade/Cost/Cards"));
        Assert.Equal("40", TextAt("CardInfoPopup/Upgrade/Cost/Coins"));
        // A card of the hand, opened from the hand, is not offered for the hand again.
        Assert.Null(Find("CardInfoPopup/Select"));
    }

    [Fact]
    public void UpgradingACardSpendsItsCardsAndCoinsAndRaisesItsLevel()
    {
        // Five copies cover the 3-card cost, so the upgrade is affordable.
        StartAtTheMenu(p => p.cardCollection["ud_2"].owned = 5);
        Click("DeckScreen/Hand/Card2");
        // Affordable: the stats preview the next level.
        Assert.Equal("+60", TextAt("CardInfoPopup/Stats/Health/Diff"));
        Click("CardInfoPopup/Upgrade");
        Assert.True(RunUntil(() => Find("CardUpgradePopup") != null));

        // The upgrade's cost, traced: owned 5 - 3 = 2, coins 500 - 40 = 460 (the player starts
        // with 500), level 1 + 1 = 2, and xp goes up by 8.
        CardCollectionInfo card = ServerProfile().cardCollection["ud_2"];
        Assert.Equal(2, card.level);
        Assert.Equal(2, card.owned);
        Assert.Equal(460, (int)ServerProfile().softCurrency);
        Assert.Equal(8, ServerProfile().xp);
        // The frames let the upgrade popup play its level display before its text is read.
        RunFrames(70);
        Assert.Equal("LEVEL : 2", TextAt("CardUpgradePopup/Level/Text"));
        // The header and the hand slot refresh from the upgraded profile without a restart.
        Assert.Equal("460", TextAt("Header/Coins/Amount"));
        Assert.Equal("Level 2", TextAt("DeckScreen/Hand/Card2/Level/Text"));
    }

    [Fact]
    public void UpgradeIsRefusedWithoutEnoughCardsOrWithoutEnoughCoins()
    {
        // ud_2 at level 1 needs 3 cards and 40 coins; ud_3 at level 2 needs 5 cards and 90 coins.
        StartAtTheMenu(p =>
        {
            p.softCurrency = 40;
            p.cardCollection["ud_2"].owned = 2;
            p.cardCollection["ud_3"].level = 2;
            p.cardCollection["ud_3"].owned = 5;
        });
        foreach (string slot in new[] { "Card2", "Card3" })
        {
            Click("DeckScreen/Hand/" + slot);
            // The disabled button is still clicked below, to show that a click on it does not
            // upgrade.
            Assert.False(Find("CardInfoPopup/Upgrade").GetComponent<Button>().interactable);
            Click("CardInfoPopup/Upgrade");
            RunFrames(20);
            Assert.Null(Find("CardUpgradePopup"));
            // Closing the popup leaves the deck screen ready for the next slot's click.
            Click("CardInfoPopup/Close");
        }
        ProfileData saved = ServerProfile();
        Assert.Equal(1, saved.cardCollection["ud_2"].level);
        Assert.Equal(2, saved.cardCollection["ud_3"].level);
        Assert.Equal(40, (int)saved.softCurrency);
    }

    [Fact]
    public void XpPassingTheLevelThresholdOpensTheLevelUpPopup()
    {
        // Starting at 15 xp, still level 1, the upgrade's 8 xp brings the player to 23, past the
        // threshold for level 2.
        StartAtTheMenu(p => { p.xp = 15; p.cardCollection["ud_2"].owned = 5; });
        Assert.Equal("1", TextAt("Header/XP/Level"));
        Click("DeckScreen/Hand/Card2");
        Click("CardInfoPopup/Upgrade");
        Assert.True(RunUntil(() => Find("LevelUpPopup") != null));
        Assert.Equal("2", TextAt("LevelUpPopup/Level"));
        Assert.Equal("2", TextAt("Header/XP/Level"));
        // Level 2 unlocks the clans.
        Assert.Equal(StringUtility.GetLocalizedString("levelUp_clanUnlocked"), TextAt("LevelUpPopup/Message"));
    }

    [Fact]
    public void ReachingANewArenaShowsTheArenaUpPopupAndTheOverviewListsEveryArena()
    {
        // 300 trophies put the player in arena 2 while the saved arenaLevel is still lower, so the
        // menu opens ArenaUpPopup at start.
        StartAtTheMenu(p => p.trophies = 300);
        Assert.Equal("2", TextAt("ArenaUpPopup/ArenaLevel"));
        Assert.Equal("250", TextAt("ArenaUpPopup/PerviousArena"));
        Assert.Equal("700", TextAt("ArenaUpPopup/NextArena"));
        // Arena 2 brings more cards than the popup's four slots.
        Assert.NotNull(Find("ArenaUpPopup/NewCard4"));
        Click("ArenaUpPopup/Close");
        Assert.Null(Find("ArenaUpPopup"));
        // Closing clears the UI manager's flag, so other popups that wait on it can show.
        Assert.False(UIManager.instance.bShowingArenaPopup);
        // The new arena level is saved, so the popup is not shown again on the next start.
        Assert.Equal(2, ServerProfile().arenaLevel);

        Click("FightScreen/Arena");
        Transform arenas = Find("ArenaOverviewPopup/Arenas").transform;
        // The overview lists three arenas; child 1 is arena 2, whose requirement of 300 matches
        // the trophies set above.
        Assert.Equal(3, arenas.childCount);
        Assert.Equal("300", arenas.GetChild(1).Find("MedalsRequired").GetComponent<Text>().text);
    }

    [Fact]
    public void ProfilePopupShowsAnotherPlayersData()
    {
        // A separate persistent data path makes the program behave as another device, so
        // MakePlayer creates a second, unrelated player.
        Engine.PersistentDataPath = Path.Combine(root, "rival");
        StartAtTheMenu(p => { p.trophies = 120; p.cardCollection["ud_1"].level = 3; }, "Rival");
        // Switching the path back makes the second StartAtTheMenu create and sign in a different
        // player on a new device.
        Engine.PersistentDataPath = Path.Combine(root, "device");
        StartAtTheMenu();

        // The profile is fetched from the server by player name; the empty callback is not needed
        // for the popup to open.
        UIManager.instance.GetAndShowPlayerProfileForName("Rival", () => { });
        Assert.True(RunUntil(() => Find("ProfilePopup") != null));
        Assert.Equal("Rival", TextAt("ProfilePopup/PlayerName"));
        Assert.Equal("120", TextAt("ProfilePopup/MedalsAmount"));
        // Another player's profile has no PlayerID object.
        Assert.Null(Find("ProfilePopup/PlayerID"));
        // The popup shows the rival's own hand with ud_1 at level 3 from the setup, not the
        // viewer's cards.
        Assert.Equal("Level 3", TextAt("ProfilePopup/Hand/Card1/Level/Text"));
        Assert.Equal("NO CLAN", TextAt("ProfilePopup/ClanName"));
    }
}
