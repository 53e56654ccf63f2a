// Tests of the store (cards at rising price, crates, coin bundles, the gem bundle answered unpaid, the first-time
// buyer pack, special offers) and of the fight screen's boxes (slots, unlock timer, rush, free and battle boxes):
// the host's scenes from the splash scene on, through the frame loop, against the game's server stand-in started
// in-process; the reveal is LuckyBoxScene's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using AlmeliaServer;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zaltavik;

[Collection("Engine")]
public class MenuStoreTests : IDisposable
{
    readonly string root;
    readonly GameServer server;

    public MenuStoreTests()
    {
        root = Path.Combine(Path.GetTempPath(), "store-tests-" + Guid.NewGuid().ToString("N"));
        Engine.Reset();
        Engine.DataRoot = null;
        Engine.PersistentDataPath = Path.Combine(root, "device");
        server = new GameServer(Path.Combine(root, "players.json"), GameTables.FindDataFolder());
        server.Start(0);
        AlmeliaAPISettings.BaseUrl = server.BaseUrl;
    }

    public void Dispose()
    {
        server.Stop();
        typeof(IAPHelper).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        try { Directory.Delete(root, true); } catch (IOException) { }
    }

    void StartProgram()
    {
        Engine.Reset();
        Scenes.RegisterAll();
        SceneManager.LoadScene(0);
    }

    /// <summary>A new player, given on the server a name, the finished tutorial and the currencies, starts again
    /// and reaches the menu with its store loaded.</summary>
    ProfileData StartAtTheMenu(int coins = 500, int gems = 50)
    {
        StartProgram();
        Assert.True(RunUntil(() => GlobalAppData.instance != null && GlobalAppData.instance.playerProfile != null));
        ProfileData profile = GlobalAppData.instance.playerProfile;
        profile.campaignMissionStats = new Dictionary<string, int> { { "tut_03", 3 } };
        profile.username = "Tester";
        profile.softCurrency = coins;
        profile.hardCurrency = gems;
        bool? saved = null;
        GlobalAppData.instance.SaveProfileToServer(ok => saved = ok);
        Assert.True(RunUntil(() => saved.HasValue) && saved.Value);

        StartProgram();
        Assert.True(RunUntil(() => TextAt("Profile/Name") == "Tester" && Find("StoreScreen/Cards/StoreCard(Clone)") != null
            && GlobalAppData.instance.luckyBoxStatus != null));
        RunFrames(20);
        return GlobalAppData.instance.playerProfile;
    }

    static bool RunUntil(Func<bool> done)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(20);
        while (!done() && DateTime.UtcNow < end)
        {
            Engine.Frame();
            Thread.Sleep(1);
        }
        return done();
    }

    static void RunFrames(int count)
    {
        for (int i = 0; i < count; i++) { Engine.Frame(); Thread.Sleep(1); }
    }

    static GameObject Find(string path)
    {
        return Engine.Objects().FirstOrDefault(g => g.activeInHierarchy && PathOf(g.transform).EndsWith(path));
    }

    static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

    static string TextAt(string path) { return Find(path)?.GetComponent<Text>().text; }

    static void Click(string path)
    {
        GameObject target = Find(path);
        Assert.True(target != null, "no active " + path);
        InputSimulator.Click(target);
    }

    /// <summary>The store tile of a list (Cards, Crates, GemBundles, CoinBundles, Offers) by its position.</summary>
    static Transform Tile(string list, int index)
    {
        return Find("StoreScreen/" + list).transform.GetChild(index);
    }

    static void ClickTile(string list, int index)
    {
        InputSimulator.Click(Tile(list, index).Find("button").gameObject);
    }

    ProfileData ServerProfile()
    {
        ProfileData profile = null;
        BackendManager.Instance.GetUserData((ok, p) => profile = p);
        Assert.True(RunUntil(() => profile != null));
        return profile;
    }

    /// <summary>The reveal of a box in LuckyBoxScene has begun, with the given box.</summary>
    static bool Revealing(string boxName)
    {
        return Find("LuckyBox/" + boxName) != null;
    }

    [Fact]
    public void CardBoughtInTheStoreAtItsPriceAndTheNextCostsMore()
    {
        StartAtTheMenu();
        // The first card: ud_1 at 20 coins, each bought today adding 1.5 times that.
        Assert.Equal("20", Tile("Cards", 0).Find("priceTF").GetComponent<Text>().text);
        ClickTile("Cards", 0);
        Assert.Equal("20", TextAt("PurchasePopup/Item/CardButtons/BuyOne/Price"));
        int owned = GlobalAppData.instance.playerProfile.cardCollection["ud_1"].owned;

        Click("PurchasePopup/Item/CardButtons/BuyOne");
        Assert.True(RunUntil(() => TextAt("PurchasePopup/Item/CardButtons/BuyOne/Price") == "50"));
        ProfileData profile = ServerProfile();
        Assert.Equal(480, (int)profile.softCurrency);
        Assert.Equal(owned + 1, profile.cardCollection["ud_1"].owned);
        Assert.Equal("50", Tile("Cards", 0).Find("priceTF").GetComponent<Text>().text);
    }
}
