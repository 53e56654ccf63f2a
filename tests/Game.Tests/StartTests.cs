// Tests of the start (issue: splash, game data, login, then the first tutorial mission or the menu): the host's
// scenes from the splash scene on, through the frame loop, against the game's server stand-in started in-process
// on a free loopback port with the tables of data/.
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
public class StartTests : IDisposable
{
    readonly string root;
    readonly List<string> loadedScenes = new List<string>();
    GameServer server;

    public StartTests()
    {
        root = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N"));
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
        // The splash initialised the store with these tables' bundles; the next test's store starts anew.
        typeof(IAPHelper).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        try { Directory.Delete(root, true); } catch (IOException) { }
    }

    /// <summary>Starts the program as Program does: the scenes registered, the first one (the splash) loaded.</summary>
    void StartProgram()
    {
        Engine.Reset();
        loadedScenes.Clear();
        Scenes.RegisterAll();
        SceneManager.sceneLoaded += (scene, mode) => loadedScenes.Add(scene.name);
        SceneManager.LoadScene(0);
    }

    /// <summary>Runs frames (in real time, so that the server's answers arrive) until done or 20 s have passed.</summary>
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

    /// <summary>A player made by a first start, then given on the server the campaign stats and name.</summary>
    void MakePlayer(Dictionary<string, int> campaignMissionStats, string username)
    {
        StartProgram();
        Assert.True(RunUntil(() => GlobalAppData.instance != null && GlobalAppData.instance.playerProfile != null));
        ProfileData profile = GlobalAppData.instance.playerProfile;
        profile.campaignMissionStats = campaignMissionStats;
        profile.username = username;
        bool? saved = null;
        GlobalAppData.instance.SaveProfileToServer(ok => saved = ok);
        Assert.True(RunUntil(() => saved.HasValue) && saved.Value);
    }

    [Fact]
    public void NewDeviceGetsANewPlayerAndIsSentToTheFirstTutorialMission()
    {
        StartProgram();
        Assert.True(RunUntil(() => loadedScenes.Count == 2));

        Assert.Equal(new[] { "SplashScene", Scenes.TutorialMatch }, loadedScenes);
        Assert.Equal("tut_01", GameManager.Instance.CurrentMatchConfig.MissionId);
        ProfileData profile = GlobalAppData.instance.playerProfile;
        Assert.Equal(500, (int)profile.softCurrency);
        Assert.Equal(8, profile.hands[0].unitIDs.Count);
        Assert.Empty(profile.campaignMissionStats);
    }

    [Fact]
    public void PlayerWhoFinishedTheTutorialReachesTheMenuWithTheHeaderFromTheServer()
    {
        MakePlayer(new Dictionary<string, int> { { "tut_03", 3 } }, "Hero42");

        StartProgram();
        Assert.True(RunUntil(() => TextAt("Header/Profile/Name") == "Hero42"));
        Assert.Equal(new[] { "SplashScene", "IntroScene" }, loadedScenes);
        RunFrames(40);
        Assert.Equal("1", TextAt("Header/XP/Level"));
        Assert.Equal("500", TextAt("Header/Coins/Amount"));
        Assert.Equal("50", TextAt("Header/Gems/Amount"));
        Assert.Equal("Arena 1", TextAt("FightScreen/Arena"));
        Assert.Null(Find("EnterNamePopup"));
        Assert.NotNull(Find("Footer/FightButton"));
    }

    [Fact]
    public void PlayerWithoutANameMustEnterAValidOneWhichIsSavedToTheServer()
    {
        MakePlayer(new Dictionary<string, int> { { "tut_03", 3 } }, "");
        StartProgram();
        Assert.True(RunUntil(() => Find("EnterNamePopup") != null));

        // Confirmed before any edit, and with other signs than letters and digits: refused.
        Click("EnterNamePopup/Confirm");
        Assert.Equal("Please enter a name of letters and digits only.", TextAt("MessagePopup/Body"));
        Click("MessagePopup/OK");
        InputSimulator.Type(Find("NameInput").GetComponent<InputField>(), "bad name!");
        Click("EnterNamePopup/Confirm");
        Assert.NotNull(Find("MessagePopup"));
        Click("MessagePopup/OK");

        InputSimulator.Type(Find("NameInput").GetComponent<InputField>(), "Hero42");
        Click("EnterNamePopup/Confirm");
        Assert.True(RunUntil(() => Find("TalkingHead/Continue") != null));
        Assert.Null(Find("EnterNamePopup"));
        // The closing tutorial line: a first tap shows all its text, the next closes it and opens the menu.
        Click("TalkingHead/Continue");
        Click("TalkingHead/Continue");
        Assert.True(RunUntil(() => TextAt("Header/Profile/Name") == "Hero42"));

        StartProgram();
        Assert.True(RunUntil(() => TextAt("Header/Profile/Name") == "Hero42"));
    }

    [Fact]
    public void WithTheServerStoppedTheSplashShowsTheLoginErrorAndGoesNoFurther()
    {
        server.Stop();
        StartProgram();
        Assert.True(RunUntil(() => Find("ErrorPopup") != null));
        Assert.Equal("Error", TextAt("ErrorPopup/Header"));
        Assert.Equal("Unable to log in. Please try again later.", TextAt("ErrorPopup/Body"));
        RunFrames(120);
        Assert.Equal(new[] { "SplashScene" }, loadedScenes);
    }
}
