// Tests of the backend jobs through BackendManager and its callers in src/, against the game's server
// stand-in (stubs/Server) started in-process on a free loopback port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using AlmeliaServer;
using UnityEngine;
using Xunit;
using Zaltavik;

/// <summary>
/// Drives each BackendManager call end to end against an in-process GameServer. The server reads
/// the JSON tables below and keeps its players in one store file, all under a fresh temp directory.
/// The constructor resets the engine, writes the tables, starts the server and puts a new
/// BackendManager into GlobalAppData, so calls made through GlobalAppData.instance reach the same
/// backend. Answers come back through callbacks, which the tests wait for by pumping engine frames
/// in WaitFor. The server takes its time from the now field. Restarting it on the same store shows
/// what it persisted.
/// </summary>
[Collection("Engine")]
public class BackendTests : IDisposable
{
    // The server's tables: start values, two special offers, two boxes, a season with a prize, one card and its upgrade cost.
    static readonly Dictionary<string, string> Tables = new Dictionary<string, string>
    {
        { "GlobalVariables", "[{\"uniqueID\":\"StartSoftCurrency\",\"Value\":1000},{\"uniqueID\":\"StartHand\",\"Value\":\"ud_1:ud_2\"}]" },
        { "specialOfferData", "[{\"uniqueID\":\"so_1\",\"id\":\"ud_1\",\"type\":\"card\",\"amount\":2,\"priceSC\":600,\"priceHC\":0}," +
                              "{\"uniqueID\":\"so_2\",\"id\":\"ud_2\",\"type\":\"card\",\"amount\":1,\"priceSC\":600,\"priceHC\":0}]" },
        { "luckyBoxData", "[{\"uniqueID\":\"lbi_01_1\",\"name\":\"free_box\",\"scLootMin\":25,\"scLootMax\":25,\"cardLootAmount\":3}," +
                          "{\"uniqueID\":\"lbi_07_1\",\"name\":\"wood_box\",\"scLootMin\":5,\"scLootMax\":5,\"cardLootAmount\":1,\"unlockTime\":3600}]" },
        { "SeasonConfig", "[{\"uniqueID\":\"season\",\"startDay\":1,\"durationHour\":168,\"rewards\":\"1:rw_1\"}]" },
        { "rewardData", "[{\"uniqueID\":\"rw_1\",\"type\":\"sc\",\"amount\":100}]" },
        { "unitData", "[{\"uniqueID\":\"ud_1\",\"bActive\":true,\"rarity\":0,\"arena\":1}]" },
        { "cardUpgradeMatrix", "[{\"cardLevel\":1,\"common_Amount\":1,\"common_Gold\":5,\"common_XP\":1},{\"cardLevel\":2,\"common_Amount\":2,\"common_Gold\":20,\"common_XP\":4},{\"cardLevel\":3,\"common_Amount\":4,\"common_Gold\":50,\"common_XP\":8}]" },
    };

    /// <summary>
    /// Temp directory named with a new GUID for each test instance; it holds the persistent data
    /// path, the tables folder and the players store, so runs do not share files.
    /// </summary>
    readonly string root;
    /// <summary>
    /// StartServer passes this same path on every start, so a restarted server reads back what an
    /// earlier one saved.
    /// </summary>
    readonly string store;
    GameServer server;
    /// <summary>
    /// Read by the Clock lambda in StartServer on each call, so advancing this field (AddHours,
    /// AddDays) moves the server's time without a restart.
    /// </summary>
    DateTime now = new DateTime(2026, 1, 5, 12, 0, 0, DateTimeKind.Utc);
    BackendManager backend;

    public BackendTests()
    {
        // The engine's state is static, so it is cleared before this test's objects are made.
        Engine.Reset();
        root = Path.Combine(Path.GetTempPath(), "backend-tests-" + Guid.NewGuid().ToString("N"));
        Engine.PersistentDataPath = Path.Combine(root, "persistent");
        string data = Path.Combine(root, "tables");
        Directory.CreateDirectory(data);
        // One file per table, named after its key, e.g. unitData.json, in the folder StartServer
        // hands to the server.
        foreach (var table in Tables) File.WriteAllText(Path.Combine(data, table.Key + ".json"), table.Value);
        store = Path.Combine(root, "players.json");
        StartServer();

        GlobalAppData appData = new GameObject("GlobalAppData").AddComponent<GlobalAppData>();
        backend = new GameObject("BackendManager").AddComponent<BackendManager>();
        // Sets GlobalAppData's private onlineServices field to this BackendManager, so
        // GlobalAppData.instance calls such as SaveProfileToServer use the same backend and server
        // as the tests.
        typeof(GlobalAppData).GetField("onlineServices", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(appData, backend);
    }

    public void Dispose()
    {
        server.Stop();
        // Only an IOException from the delete is swallowed, so a leftover directory does not fail
        // the test.
        try { Directory.Delete(root, true); } catch (IOException) { }
    }

    void StartServer()
    {
        server = new GameServer(store, Path.Combine(root, "tables")) { Clock = () => now };
        // Port 0 lets the operating system choose; BaseUrl then reports the chosen address, and
        // the client is pointed at it.
        server.Start(0);
        AlmeliaAPISettings.BaseUrl = server.BaseUrl;
    }

    /// <summary>Runs frames until done, as the game would while it waits for the server.</summary>
    static void WaitFor(Func<bool> done)
    {
        // The deadline is in real time, not engine time, so a server that never answers fails the
        // test after 20 seconds instead of hanging it.
        DateTime end = DateTime.UtcNow.AddSeconds(20);
        while (!done() && DateTime.UtcNow < end)
        {
            // Each frame gives the engine a chance to deliver backend answers; the 1 ms sleep
            // keeps the loop from spinning while the server works.
            Engine.Frame();
            Thread.Sleep(1);
        }
        // Checked again after the loop, so only a timeout fails here, with this message.
        Assert.True(done(), "no answer from the server stand-in");
    }

    ProfileData Login()
    {
        // Null means no answer yet; the callback stores true or false.
        bool? ok = null;
        backend.StartLogin(success => ok = success);
        WaitFor(() => ok.HasValue);
        Assert.True(ok.Value);
        // This is the profile the login stored in GlobalAppData, not a fresh read; ServerProfile
        // reads the server.
        return GlobalAppData.instance.playerProfile;
    }

    ProfileData ServerProfile()
    {
        ProfileData profile = null;
        bool done = false;
        // The success flag is ignored, so the caller gets whatever profile the callback passed.
        backend.GetUserData((success, p) => { profile = p; done = true; });
        WaitFor(() => done);
        return profile;
    }

    [Fact]
    public void NewDeviceLogsInAndGetsAPlayerAsTheTablesStartOne()
    {
        ProfileData first = Login();
        // The 24-character ID is compared below with PlayerPrefs, where the device keeps only its
        // part from index 16, the last 8 characters.
        Assert.Equal(24, first.userID.Length);
        // GlobalVariables' StartSoftCurrency of 1000 and StartHand ud_1, ud_2 become the new
        // player's coins and first hand.
        Assert.Equal(1000, (int)first.softCurrency);
        Assert.Equal(new List<string> { "ud_1", "ud_2" }, first.hands[0].unitIDs);
        Assert.Equal(1, first.cardCollection["ud_2"].level);
        Assert.Equal(first.userID.Substring(16), PlayerPrefs.GetString("playerID"));

        // A second login on the same device finds the saved playerID and returns the same player.
        Assert.Equal(first.userID, Login().userID);

        // Clearing PlayerPrefs forgets the device's ID, so the next login makes another player.
        PlayerPrefs.DeleteAll();
        Assert.NotEqual(first.userID, Login().userID);
    }

    [Fact]
    public void GetUserDataReturnsWhatUpdateUserDataSavedAlsoAfterARestart()
    {
        ProfileData profile = Login();
        profile.username = "Commander";
        profile.softCurrency = 777;
        profile.hands[1].unitIDs = new List<string> { "ud_2" };
        bool? saved = null;
        GlobalAppData.instance.SaveProfileToServer(ok => saved = ok);
        WaitFor(() => saved.HasValue);
        Assert.True(saved.Value);

        // The restart drops the server's memory, so the values read below come from the store
        // file.
        server.Stop();
        StartServer();

        ProfileData back = ServerProfile();
        Assert.Equal(profile.userID, back.userID);
        Assert.Equal("Commander", back.username);
        Assert.Equal(777, (int)back.softCurrency);
        Assert.Equal(new List<string> { "ud_2" }, back.hands[1].unitIDs);
    }

    [Fact]
    public void PurchaseLowersTheCurrencyAndOneWithoutTheMoneyReachesTheErrorCallback()
    {
        Login();
        string result = null;
        // so_1 costs 600 soft currency for 2 ud_1 cards: 1000 - 600 = 400 left.
        backend.BuySpecialOffer("so_1", () => result = "bought", () => result = "error");
        WaitFor(() => result != null);
        Assert.Equal("bought", result);
        ProfileData profile = GlobalAppData.instance.playerProfile;
        Assert.Equal(400, (int)profile.softCurrency);
        Assert.Equal(2, profile.cardCollection["ud_1"].owned);
        Assert.Contains("so_1", GlobalAppData.instance.BoughtSpecialOffers);

        result = null;
        // so_2 also costs 600, more than the 400 left, so the error callback runs.
        backend.BuySpecialOffer("so_2", () => result = "bought", () => result = "error");
        WaitFor(() => result != null);
        Assert.Equal("error", result);
        // Read from the server, showing the failed purchase changed neither its coins nor its
        // cards.
        Assert.Equal(400, (int)ServerProfile().softCurrency);
        Assert.Equal(0, ServerProfile().cardCollection["ud_2"].owned);
    }

    [Fact]
    public void CardGoesUpALevelForItsCardsAndCoinsOnlyWhileTheyLast()
    {
        Login();
        bool bought = false;
        backend.BuySpecialOffer("so_1", () => bought = true, () => Assert.Fail("purchase failed"));
        WaitFor(() => bought);

        CardCollectionInfo upgraded = null;
        int gainedXP = 0;
        string error = null;
        // The asserts match the cardUpgradeMatrix row for cardLevel 2 (2 cards, 20 coins, 4 XP):
        // owned goes from 2 to 0, coins from 400 to 380.
        backend.UpgradeCard(GlobalAppData.instance.playerProfile.cardCollection["ud_1"], (card, xp) => { upgraded = card; gainedXP = xp; }, e => error = e);
        WaitFor(() => upgraded != null || error != null);
        Assert.Null(error);
        Assert.Equal(2, upgraded.level);
        Assert.Equal(0, upgraded.owned);
        Assert.Equal(4, gainedXP);
        Assert.Equal(380, (int)GlobalAppData.instance.playerProfile.softCurrency);

        upgraded = null;
        // The next row asks for 4 cards while 0 are owned, so the server answers NOT_ENOUGH_CARDS
        // and the level stays 2.
        backend.UpgradeCard(GlobalAppData.instance.playerProfile.cardCollection["ud_1"], (card, xp) => upgraded = card, e => error = e);
        WaitFor(() => upgraded != null || error != null);
        Assert.Equal("NOT_ENOUGH_CARDS", error);
        Assert.Equal(2, ServerProfile().cardCollection["ud_1"].level);
    }

    [Fact]
    public void FreeLuckyBoxOpensWithItsTableContents()
    {
        Login();
        LuckyBoxProvider provider = new GameObject("LuckyBoxProvider").AddComponent<LuckyBoxProvider>();
        luckyBoxInfo box = null;
        // The free box lbi_01_1 gives exactly 25 coins (scLootMin equals scLootMax) and 3 cards;
        // unitData lists ud_1 as its only unit.
        provider.OpenLuckyBox(backend, LuckyBox.SlotType.Free, "lbi_01_1", 0, 0, info => box = info);
        WaitFor(() => box != null);

        Assert.Equal("free_box", box.luckyBoxName);
        Assert.Equal(25, box.sc);
        luckyBoxCardInfo cards = Assert.Single(box.cards);
        Assert.Equal("ud_1", cards.id);
        Assert.Equal(3, cards.amount);
        ProfileData profile = GlobalAppData.instance.playerProfile;
        // 1000 start coins plus the box's 25.
        Assert.Equal(1025, (int)profile.softCurrency);
        Assert.Equal(3, profile.cardCollection["ud_1"].owned);
        Assert.Equal(1, GlobalAppData.instance.luckyBoxStatus.GetAvailableFreeBoxAmount());
    }

    [Fact]
    public void WonLuckyBoxOpensOnlyOnceItsUnlockTimeHasPassed()
    {
        Login();
        CollectLuckyBoxResultData won = null;
        // The won box is expected to be lbi_07_1, the wood box with an unlockTime of 3600 seconds.
        backend.CollectMultiplayerLuckyBox(1, result => won = result, error => Assert.Fail(error));
        WaitFor(() => won != null);
        Assert.Equal("lbi_07_1", GlobalAppData.instance.playerProfile.luckyBoxInventory[won.BoxSlot].luckyBoxID);

        LuckyBoxUnlockInfo unlocking = null;
        backend.StartUnlockingLuckyBoxInSlot(won.BoxSlot, info => unlocking = info, error => Assert.Fail(error));
        WaitFor(() => unlocking != null);
        Assert.True(unlocking.bUnlockStarted);

        bool answered = false;
        OpenLuckyBoxResultData opened = null;
        // Opened before the unlock time has passed, the box's callback gets null, so answered is
        // tracked apart from opened.
        backend.OpenLuckyBox(LuckyBox.SlotType.Loot, "lbi_07_1", 0, 0, result => { opened = result; answered = true; }, won.BoxSlot);
        WaitFor(() => answered);
        Assert.Null(opened);

        // One hour is the box's 3600-second unlockTime, seen by the server through its Clock
        // lambda.
        now = now.AddHours(1);
        answered = false;
        backend.OpenLuckyBox(LuckyBox.SlotType.Loot, "lbi_07_1", 0, 0, result => { opened = result; answered = true; }, won.BoxSlot);
        WaitFor(() => answered);
        Assert.Equal(5, opened.sc);
        Assert.Null(ServerProfile().luckyBoxInventory[won.BoxSlot]);
    }

    [Fact]
    public void ClanIsCreatedByOnePlayerAndJoinedByAnother()
    {
        string owner = Login().userID;
        bool? created = null;
        backend.CreateClan(new ClanData { clanName = "Alpha", clanDescription = "first", emblemID = 3 }, ok => created = ok);
        WaitFor(() => created.HasValue);
        Assert.True(created.Value);
        string clanId = GlobalAppData.instance.playerProfile.clanID;
        Assert.False(string.IsNullOrEmpty(clanId));

        // With the device ID forgotten, this login makes a second player, who joins the owner's
        // clan.
        PlayerPrefs.DeleteAll();
        Login();
        // Joining updates the achievements that the data tables define for it.
        foreach (string element in new[] { "CardsCollected", "HighestArena", "JoinedClan" })
        {
            GlobalAppData.instance.achievementDataList.Add(new achievementData { uniqueID = "ac_" + element, trackedElement = element, trackType = "int", requirements = "5" });
        }
        new GameObject("Achievements").AddComponent<AchievementDataCollectorHandler>().Setup();
        bool? joined = null;
        backend.JoinClan(clanId, ok => joined = ok);
        WaitFor(() => joined.HasValue);
        Assert.True(joined.Value);

        List<LadderEntry> members = null;
        backend.RequestClanLeaderboard(list => members = list, clanId);
        WaitFor(() => members != null);
        // The owner and the player who joined.
        Assert.Equal(2, members.Count);
        Assert.Contains(members, m => m.playerId == owner);

        ClanData info = null;
        backend.GetMyClanInfo(clan => info = clan);
        WaitFor(() => info != null);
        Assert.Equal("Alpha", info.clanName);
        Assert.Equal(owner, info.ownerID);

        joined = null;
        // A player already in the clan is refused a second join.
        backend.JoinClan(clanId, ok => joined = ok);
        WaitFor(() => joined.HasValue);
        Assert.False(joined.Value);
    }

    [Fact]
    public void ChatMessageReachesTheClanNewsAndItsListener()
    {
        Login();
        bool created = false;
        backend.CreateClan(new ClanData { clanName = "Beta" }, ok => created = ok);
        WaitFor(() => created);
        var heard = new List<NewsItem>();
        backend.RegisterClanNewsListener(heard.Add);
        List<NewsItem> news = null;
        backend.RequestClanNewsItems(list => news = list);
        WaitFor(() => news != null);
        Assert.Empty(news);

        bool? posted = null;
        backend.PostMessageToClan("hello clan", ok => posted = ok);
        WaitFor(() => posted.HasValue);
        Assert.True(posted.Value);
        // The post's callback and the listener's news item are separate answers, so the news is
        // waited for on its own.
        WaitFor(() => heard.Count > 0);
        NewsItem message = Assert.Single(heard);
        Assert.Equal("hello clan", message.body);
        Assert.Equal(NewsItemType.ClanChatMesasge, message.newsType);

        news = null;
        backend.RequestClanNewsItems(list => news = list);
        WaitFor(() => news != null);
        Assert.Equal("hello clan", Assert.Single(news).body);
        backend.UnRegisterClanNewsListener(heard.Add);
    }

    [Fact]
    public void SeasonEndSendsThePrizeToTheInboxAndItIsClaimedOnce()
    {
        Login();
        SeasonInfo season = null;
        backend.GetSeasonInfo(info => season = info);
        WaitFor(() => season != null);
        // The season lasts durationHour 168, seven days, and is running at the test's start time.
        Assert.True(season.isRunning);

        // Eight days pass the end of the 168-hour season, after which its prize rw_1 is expected
        // in the inbox.
        now = now.AddDays(8);
        season = null;
        backend.GetSeasonInfo(info => season = info);
        WaitFor(() => season != null);
        Assert.True(DateTime.Parse(season.nextTriggeringTime).ToUniversalTime() > now);

        InboxStatus status = null;
        backend.GetInboxStatus(s => status = s);
        WaitFor(() => status != null);
        Assert.Equal(1, status.unreadCount);
        List<MailEntity> mails = null;
        backend.GetInbox((ok, list) => mails = list);
        WaitFor(() => mails != null);
        MailEntity prize = Assert.Single(mails);
        Assert.Equal("rw_1", prize.rewardID);

        string claimed = null;
        backend.ClaimInboxItem(prize.GetID(), (type, box) => claimed = type.ToString(), () => claimed = "error");
        WaitFor(() => claimed != null);
        // rw_1 pays 100 soft currency: 1000 + 100 = 1100.
        Assert.Equal(RewardType.SoftCurrency.ToString(), claimed);
        Assert.Equal(1100, (int)ServerProfile().softCurrency);

        claimed = null;
        // Claiming the same mail a second time reaches the error callback.
        backend.ClaimInboxItem(prize.GetID(), (type, box) => claimed = type.ToString(), () => claimed = "error");
        WaitFor(() => claimed != null);
        Assert.Equal("error", claimed);
    }
}
