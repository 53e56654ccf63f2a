// Tests of the store (cards at rising price, crates, coin bundles, the gem bundle answered unpaid, the first-time
// buyer pack, special offers) and of the fight screen's boxes (slots, unlock timer, rush, free and battle boxes):
// the host's scenes from the splash scene on, through the frame loop, against the game's server stand-in started
// in-process; the reveal is LuckyBoxScene's.
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// In the "Engine" collection, xUnit runs this class one test at a time and never alongside other
/// classes of that collection, which share the engine's static state, the server address and the
/// scenes.
/// </summary>
[Collection("Engine")]
public class MenuStoreTests : ProgramTestBase
{
    public MenuStoreTests() : base("store-tests-") { }

    /// <summary>A new player, given on the server a name, the finished tutorial and the currencies, and boxes won in
    /// matches (each with towersDestroyed for the battle box gauge), starts again and reaches the menu with its store
    /// and boxes loaded.</summary>
    ProfileData StartAtTheMenu(int coins = 500, int gems = 50, int boxesWon = 0, int towersDestroyed = 0, int firstTimeBuyerToken = 0)
    {
        // MakePlayer runs a first start as far as the tutorial match, then applies this lambda to
        // the profile before it is saved to the server, so the currencies and the token are the
        // server's values.
        MakePlayer("Tester", profile =>
        {
            profile.softCurrency = coins;
            profile.hardCurrency = gems;
            profile.firstTimeBuyerToken = firstTimeBuyerToken;
        });
        // Boxes are put on the server through the backend, with no match played, and each call is
        // awaited before the next so that they fill the slots in order.
        for (int i = 0; i < boxesWon; i++)
        {
            bool collected = false;
            // The flag is set only when the result is not null, so a refused collect makes
            // RunUntil time out and the assert fail.
            BackendManager.Instance.CollectLuckyBox(MatchType.MultiPlayer, towersDestroyed, 1, result => collected = result != null);
            Assert.True(RunUntil(() => collected));
        }

        // The restart makes the menu load the profile, the store and the box status from the
        // server, which now holds the values set above.
        StartStoreAgain();
        return GlobalAppData.instance.playerProfile;
    }

    void StartStoreAgain()
    {
        StartProgram();
        // The store is ready once three things are true: the name is shown, a card tile exists and
        // the box status has arrived.
        Assert.True(RunUntil(() => TextAt("Profile/Name") == "Tester" && Find("StoreScreen/Cards/StoreCard(Clone)") != null
            && GlobalAppData.instance.luckyBoxStatus != null));
        RunFrames(20);
    }

    /// <summary>The store tile of a list (Cards, Crates, GemBundles, CoinBundles, Offers) by its position.</summary>
    static Transform Tile(string list, int index)
    {
        // Find matches any active object whose path ends with this suffix; if the list is inactive
        // it returns null and this call throws.
        return Find("StoreScreen/" + list).transform.GetChild(index);
    }

    static void ClickTile(string list, int index)
    {
        // The click goes to the tile's child named "button", not to the tile.
        InputSimulator.Click(Tile(list, index).Find("button").gameObject);
    }

    /// <summary>The reveal of a box in LuckyBoxScene has begun, with the given box.</summary>
    static bool Revealing(string boxName)
    {
        // This is true once an active object with this box's name sits under LuckyBox.
        return Find("LuckyBox/" + boxName) != null;
    }

    [Fact]
    public void CardBoughtInTheStoreAtItsPriceAndTheNextCostsMoreUntilSoldOut()
    {
        // With 10000 coins, the whole run of twenty cards can be afforded.
        StartAtTheMenu(coins: 10000);
        // The first card: ud_1 at 20 coins, each bought today adding 1.5 times that, 20 a day.
        Assert.Equal("20", Tile("Cards", 0).Find("priceTF").GetComponent<Text>().text);
        ClickTile("Cards", 0);
        Assert.Equal("20", TextAt("PurchasePopup/Item/CardButtons/BuyOne/Price"));
        // The count is read before buying; the indexer assumes the new player already owns ud_1.
        int owned = GlobalAppData.instance.playerProfile.cardCollection["ud_1"].owned;

        Click("PurchasePopup/Item/CardButtons/BuyOne");
        // The popup's price moving to 50 shows that the server answered, since 20 + 1.5 × 20 = 50.
        Assert.True(RunUntil(() => TextAt("PurchasePopup/Item/CardButtons/BuyOne/Price") == "50"));
        ProfileData profile = ServerProfile();
        Assert.Equal(9980, (int)profile.softCurrency);
        Assert.Equal(owned + 1, profile.cardCollection["ud_1"].owned);
        Assert.Equal("50", Tile("Cards", 0).Find("priceTF").GetComponent<Text>().text);

        // The other 19 at once: 50 + 80 + ... + 590 coins.
        Assert.Equal("19", TextAt("PurchasePopup/Item/CardButtons/BuyAll/Amount"));
        // There are 19 prices from 50 to 590 in steps of 30, so 19 × (50 + 590) / 2 = 6080.
        Assert.Equal("6080", TextAt("PurchasePopup/Item/CardButtons/BuyAll/Price"));
        Click("PurchasePopup/Item/CardButtons/BuyAll");
        // The buy buttons leave the popup once the day's maximum is bought.
        Assert.True(RunUntil(() => Find("PurchasePopup/Item/CardButtons") == null));
        Assert.Equal("Maximum bought", TextAt("PurchasePopup/Item/SoldOut/Text"));
        Assert.Equal("Sold out", Tile("Cards", 0).Find("priceTF").GetComponent<Text>().text);
        profile = ServerProfile();
        // 10000 − 20 − 6080 = 3900.
        Assert.Equal(3900, (int)profile.softCurrency);
        Assert.Equal(owned + 20, profile.cardCollection["ud_1"].owned);
    }

    [Fact]
    public void CrateBoughtWithGemsIsOpenedAndRevealed()
    {
        StartAtTheMenu(gems: 100);
        ClickTile("Crates", 0);
        // The popup lists the crate's contents before the purchase is made.
        Assert.Equal("15 - 30", TextAt("PurchasePopup/Contents/Coins"));
        Assert.Equal("x3", TextAt("PurchasePopup/Contents/Cards"));
        Assert.Null(Find("PurchasePopup/Contents/Guaranteed"));
        Click("PurchasePopup/Item/Buy");
        Assert.True(RunUntil(() => Revealing("wood_box")));
        ProfileData profile = ServerProfile();
        // 100 − 40 = 60 gems for this crate; its 15 to 30 coins on top of the 500 give the range
        // below.
        Assert.Equal(40, (int)profile.hardCurrency);
        Assert.InRange((int)profile.softCurrency, 515, 530);
    }

    [Fact]
    public void CoinBundleBoughtWithGems()
    {
        StartAtTheMenu();
        ClickTile("CoinBundles", 0);
        // 200 coins for 20 gems, the gem drop seen below.
        Assert.Equal("200", TextAt("PurchasePopup/CoinAmount/Amount"));
        Click("PurchasePopup/Item/Buy");
        Assert.True(RunUntil(() => Revealing("coin_box")));
        ProfileData profile = ServerProfile();
        Assert.Equal(30, (int)profile.hardCurrency);
        Assert.Equal(700, (int)profile.softCurrency);
    }

    [Fact]
    public void GemBundlesAndTheStarterPackShowTheirPricesFromTheStoreCatalogue()
    {
        StartAtTheMenu();
        // These strings come from the billing catalogue with its currency format, not from the
        // game's tables.
        Assert.Equal("$0.99", Tile("GemBundles", 0).Find("priceTF").GetComponent<Text>().text);
        Assert.Equal("$4.99", Tile("GemBundles", 1).Find("priceTF").GetComponent<Text>().text);
        Assert.Equal("$1.99", TextAt("StarterPack/priceTF"));
    }

    [Fact]
    public void GemBundleIsAnsweredUnpaidByTheBillingStandInAndChangesNothing()
    {
        StartAtTheMenu();
        ClickTile("GemBundles", 0);
        RunFrames(30);
        Assert.Null(Find("LuckyBox"));
        Assert.Equal(50, (int)ServerProfile().hardCurrency);
        // The header still shows the gems from before the declined purchase.
        Assert.Equal("50", TextAt("Header/Gems/Amount"));
        // The declined purchase let go of the store: the next one, which the test pays, is credited.
        FakeStore.PayNextPurchase = true;
        ClickTile("GemBundles", 1);
        Assert.True(RunUntil(() => Revealing("credit_box")));
        // The second bundle gives 500 gems: 50 + 500.
        Assert.Equal(550, (int)ServerProfile().hardCurrency);
    }

    [Fact]
    public void FirstTimeBuyerPackPaidGivesItsGemsAndOpensItsBoxOnce()
    {
        // The token defaults to 0, so the pack is offered but not yet paid.
        StartAtTheMenu();
        Assert.Equal("x500", TextAt("StarterPack/Coins"));
        Assert.Equal("x200", TextAt("StarterPack/Gems"));
        FakeStore.PayNextPurchase = true;
        Click("StarterPack/Buy");
        Assert.True(RunUntil(() => TextAt("LuckyBox/BoxName") == "Starter box"));
        ProfileData profile = ServerProfile();
        Assert.True(profile.hasBoughtFirstTimeBuyerPackage);
        Assert.Equal(0, profile.firstTimeBuyerToken);
        // 50 + 200 gems and 500 + 500 coins come from the pack's listed contents.
        Assert.Equal(250, (int)profile.hardCurrency);
        Assert.Equal(1000, (int)profile.softCurrency);
    }

    [Fact]
    public void StarterPackPaidButNotOpenedOpensWhenTheStoreLoadsThenTheBoughtPackIsHidden()
    {
        // A token of 1 stands for a pack already paid but not opened; the store opens it as it
        // loads, with no click.
        StartAtTheMenu(firstTimeBuyerToken: 1);
        Assert.True(RunUntil(() => TextAt("LuckyBox/BoxName") == "Starter box"));
        ProfileData profile = ServerProfile();
        Assert.Equal(0, profile.firstTimeBuyerToken);
        Assert.True(profile.hasBoughtFirstTimeBuyerPackage);

        // After a restart the server's flag hides the pack, so the store offers it only once.
        StartStoreAgain();
        Assert.Null(Find("StarterPack"));
    }

    [Fact]
    public void SpecialOfferBoughtOnceLeavesTheStore()
    {
        StartAtTheMenu();
        // Only the offer for arena 1 is listed: ud_5 x5 for 300 coins.
        Assert.Equal(1, Find("StoreScreen/Offers").transform.childCount);
        // TryGetValue is used because the new player may not own ud_5, in which case the count
        // starts at 0.
        int owned = GlobalAppData.instance.playerProfile.cardCollection.TryGetValue("ud_5", out var card) ? card.owned : 0;
        ClickTile("Offers", 0);
        Click("PurchasePopup/Item/Buy");
        // Both the closing popup and the emptied list are awaited, so that the server's answer has
        // been applied.
        Assert.True(RunUntil(() => Find("PurchasePopup") == null && Find("StoreScreen/Offers").transform.childCount == 0));
        ProfileData profile = ServerProfile();
        // 500 − 300 = 200.
        Assert.Equal(200, (int)profile.softCurrency);
        Assert.Equal(owned + 5, profile.cardCollection["ud_5"].owned);
    }

    [Fact]
    public void NotEnoughCurrencyShowsTheErrorPopupAndBuysNothing()
    {
        DateTime now = DateTime.UtcNow;
        // The frozen clock keeps the box timer from moving while the test runs.
        server.Clock = () => now;
        StartAtTheMenu(coins: 100, gems: 10, boxesWon: 1);
        // A card for 1000 coins.
        ClickTile("Cards", 3);
        Click("PurchasePopup/Item/CardButtons/BuyOne");
        Assert.True(RunUntil(() => TextAt("MessagePopup/Body") == "Not enough currency."));
        Click("MessagePopup/OK");
        Click("PurchasePopup/Close");
        // A coin bundle for 20 gems.
        ClickTile("CoinBundles", 0);
        Click("PurchasePopup/Item/Buy");
        // The error is checked without running frames: it shows as soon as the button is clicked.
        Assert.Equal("Not enough currency.", TextAt("MessagePopup/Body"));
        Click("MessagePopup/OK");
        // Rushing a box for 80 gems.
        Click("LootBoxes/Slot1/button");
        Click("BoxPopup/Start/Unlock");
        Assert.True(RunUntil(() => Find("LootBoxes/Slot1/Unlocking") != null));
        Click("LootBoxes/Slot1/button");
        Click("BoxPopup/Rush/Open");
        Assert.True(RunUntil(() => TextAt("MessagePopup/Body") == "Not enough gems."));
        ProfileData profile = ServerProfile();
        Assert.Equal(100, (int)profile.softCurrency);
        Assert.Equal(10, (int)profile.hardCurrency);
        // Nothing was charged, and the box stays in the first slot.
        Assert.NotNull(profile.luckyBoxInventory[0]);
    }

    [Fact]
    public void CardPurchaseRefusedByTheServerShowsTheFailureAndCountsNoCard()
    {
        StartAtTheMenu(coins: 1000);
        // The same account buys a card for 20 coins on another device; this one still shows 1000 coins.
        bool bought = false;
        // This call charges the server behind the client's back: 1000 − 20 = 980, while the menu
        // still shows 1000.
        BackendManager.Instance.CallCloudCode("CC_BuyStoreCards", new System.Collections.Generic.Dictionary<string, string> { { "cardId", "ud_1" }, { "amount", "1" } }, result => bought = true);
        Assert.True(RunUntil(() => bought));
        // A card for 1000 coins: the server refuses it.
        ClickTile("Cards", 3);
        Click("PurchasePopup/Item/CardButtons/BuyOne");
        Assert.True(RunUntil(() => TextAt("MessagePopup/Body") == "The purchase failed."));
        StoreStatus status = null;
        BackendManager.Instance.GetStoreStatus((ok, s) => status = s);
        Assert.True(RunUntil(() => status != null));
        Assert.Empty(status.cardPurchases);
        // The refused purchase leaves the server's coins at 980.
        Assert.Equal(980, (int)ServerProfile().softCurrency);
    }

    [Fact]
    public void WonBoxInASlotUnlocksByTheTimerWhileTheOthersWaitThenOpens()
    {
        DateTime now = DateTime.UtcNow;
        // The clock lambda reads the local variable, so moving now later moves the server's time.
        server.Clock = () => now;
        StartAtTheMenu(boxesWon: 2);
        Assert.NotNull(Find("LootBoxes/Slot1/TapToUnlock"));
        // A wood box takes one hour to unlock.
        Assert.Equal("1H", TextAt("LootBoxes/Slot1/boxDisplayRoot/timeRemainingRoot/timeRemainingTF"));
        Assert.NotNull(Find("LootBoxes/Slot3/Empty"));
        Click("LootBoxes/Slot1/button");
        Click("BoxPopup/Start/Unlock");
        Assert.True(RunUntil(() => Find("LootBoxes/Slot1/Unlocking") != null));
        Assert.Null(Find("BoxPopup"));
        Assert.NotNull(Find("LootBoxes/Slot2/Waiting"));
        // Only one box unlocks at a time, so the second slot waits with its button disabled.
        Assert.False(Find("LootBoxes/Slot2/button").GetComponent<Button>().interactable);

        // The wood box's hour passes; the game learns the server's time again.
        now = now.AddSeconds(3601);
        // Moving the server's clock alone changes nothing on screen; the client must fetch the
        // server's time again.
        GlobalAppData.instance.DownloadServerTime();
        Assert.True(RunUntil(() => Find("LootBoxes/Slot1/Ready") != null));
        Assert.Equal("Free", TextAt("LootBoxes/Slot1/rushDisplayRoot/unlockAmountTF"));
        Click("LootBoxes/Slot1/button");
        Assert.True(RunUntil(() => Revealing("wood_box")));
        ProfileData profile = ServerProfile();
        Assert.Null(profile.luckyBoxInventory[0]);
        // Opening a ready box costs no gems; the coins match those of a bought wood box.
        Assert.Equal(50, (int)profile.hardCurrency);
        Assert.InRange((int)profile.softCurrency, 515, 530);
    }

    [Fact]
    public void BoxStillUnlockingIsRushedForTheGemsItsTimeLeftCosts()
    {
        DateTime now = DateTime.UtcNow;
        server.Clock = () => now;
        StartAtTheMenu(gems: 100, boxesWon: 1);
        Click("LootBoxes/Slot1/button");
        Click("BoxPopup/Start/Unlock");
        Assert.True(RunUntil(() => Find("LootBoxes/Slot1/Unlocking") != null));
        Click("LootBoxes/Slot1/button");
        // An hour left: 80 gems.
        Assert.Equal("80", TextAt("BoxPopup/Rush/Open/Cost"));
        Click("BoxPopup/Rush/Open");
        Assert.True(RunUntil(() => Revealing("wood_box")));
        ProfileData profile = ServerProfile();
        Assert.Null(profile.luckyBoxInventory[0]);
        Assert.Equal(20, (int)profile.hardCurrency);
    }

    [Fact]
    public void FreeBoxAndBattleBoxOpenFromTheFightScreen()
    {
        // A box won with 5 towers destroyed fills the battle box gauge to its fifth point.
        StartAtTheMenu(boxesWon: 1, towersDestroyed: 5);
        Assert.Equal("Free box", TextAt("Crates/FreeBox/Timer"));
        Click("Crates/FreeBox");
        Assert.True(RunUntil(() => Revealing("free_box")));
        LuckyBox.LuckyBoxStatus status = null;
        BackendManager.Instance.GetLuckyBoxStatus(s => status = s);
        Assert.True(RunUntil(() => status != null));
        // The server counts one free box opened.
        Assert.Equal(1, status.freeBoxCount);

        // The battle box, its gauge full with the match's 5 towers.
        StartStoreAgain();
        Assert.True(Find("Crates/BattleBox").GetComponent<Button>().interactable);
        // Points 1 to 5 are on and point 6 is off.
        Assert.NotNull(Find("BattleBox/Gauge/Point5/On"));
        Assert.NotNull(Find("BattleBox/Gauge/Point6/Off"));
        Assert.NotNull(Find("BattleBox/Box1/Ready"));
        Click("Crates/BattleBox");
        Assert.True(RunUntil(() => Revealing("battle_box")));
        status = null;
        BackendManager.Instance.GetLuckyBoxStatus(s => status = s);
        Assert.True(RunUntil(() => status != null));
        Assert.Equal(1, status.battleBoxOpenCount);
    }
}
