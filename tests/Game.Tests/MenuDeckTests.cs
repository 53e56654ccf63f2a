// Tests of the deck screen (switch hand, swap a card into the hand), commander select, card info, card upgrade, the
// player profile and the arena overview, arena-up and level-up popups: the host's scenes from the splash scene on,
// through the frame loop, against the game's server stand-in started in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using AlmeliaServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zaltavik;

[Collection("Engine")]
public class MenuDeckTests : IDisposable
{
    readonly string root;
    readonly GameServer server;

    public MenuDeckTests()
    {
        root = Path.Combine(Path.GetTempPath(), "deck-tests-" + Guid.NewGuid().ToString("N"));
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

    static void StartProgram()
    {
        Engine.Reset();
        Scenes.RegisterAll();
        SceneManager.LoadScene(0);
    }

    /// <summary>A new player of this device, given on the server a name, the finished tutorial and what setup
    /// changes, starts again and reaches the menu.</summary>
    static ProfileData StartAtTheMenu(Action<ProfileData> setup = null, string name = "Tester")
    {
        StartProgram();
        Assert.True(RunUntil(() => GlobalAppData.instance != null && GlobalAppData.instance.playerProfile != null));
        ProfileData profile = GlobalAppData.instance.playerProfile;
        profile.campaignMissionStats = new Dictionary<string, int> { { "tut_03", 3 } };
        profile.username = name;
        setup?.Invoke(profile);
        bool? saved = null;
        GlobalAppData.instance.SaveProfileToServer(ok => saved = ok);
        Assert.True(RunUntil(() => saved.HasValue) && saved.Value);

        StartProgram();
        Assert.True(RunUntil(() => TextAt("Profile/Name") == name && Find("DeckScreen/Cards/DeckCard(Clone)") != null));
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

    ProfileData ServerProfile()
    {
        ProfileData profile = null;
        BackendManager.Instance.GetUserData((ok, p) => profile = p);
        Assert.True(RunUntil(() => profile != null));
        return profile;
    }

    [Fact]
    public void SwitchToTheSecondHandAndSwapACardIntoItWhichIsSavedToTheServer()
    {
        StartAtTheMenu(p => p.hands[1].unitIDs.Remove("ud_8"));
        Click("DeckScreen/Decks");
        Click("DeckSelectPopup/Deck2");
        Assert.Equal("02", TextAt("DeckSelectPopup/DeckNumber"));
        Click("DeckSelectPopup/Select");
        Assert.Equal("02", TextAt("DeckScreen/Decks/DeckNumber"));
        RunFrames(2);

        // The collection, by arena, holds what is not in the hand: ud_9 (arena 1), ud_8 (arena 2).
        InputSimulator.Click(Find("DeckScreen/Cards").transform.GetChild(1).gameObject);
        Assert.Equal("Mech", TextAt("CardInfoPopup/Name"));
        Click("CardInfoPopup/Select");
        Assert.NotNull(Find("DeckScreen/SelectedCard"));
        Assert.Null(Find("DeckScreen/Cards"));
        Click("DeckScreen/Hand/Card4");
        Assert.Null(Find("DeckScreen/SelectedCard"));
        Assert.True(RunUntil(() => ServerProfile().hands[1].unitIDs[3] == "ud_8"));

        ProfileData saved = ServerProfile();
        Assert.Equal(1, saved.currentHand);
        Assert.DoesNotContain("ud_4", saved.hands[1].unitIDs);
        Assert.Equal("ud_4", saved.hands[0].unitIDs[3]);
    }
}
