// The fixture of the tests that start the program: a temporary device folder, the game's server stand-in started
// in-process on a free loopback port (with the tables of data/ unless the test starts its own), the frame loop in
// real time, and the built objects found and clicked by their path. What the program keeps static between runs is
// reset as a new process would have it (Program.FreshStart).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AlmeliaServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zaltavik;

public abstract class ProgramTestBase : IDisposable
{
    protected readonly string root;
    protected readonly List<string> loadedScenes = new List<string>();
    protected GameServer server;

    protected ProgramTestBase(string tempPrefix, bool startServer = true)
    {
        root = Path.Combine(Path.GetTempPath(), tempPrefix + Guid.NewGuid().ToString("N"));
        Program.FreshStart();
        Engine.DataRoot = null;
        Engine.PersistentDataPath = Path.Combine(root, "device");
        if (startServer) StartServer(GameTables.FindDataFolder());
    }

    protected void StartServer(string tables)
    {
        server = new GameServer(Path.Combine(root, "players.json"), tables);
        server.Start(0);
        AlmeliaAPISettings.BaseUrl = server.BaseUrl;
    }

    public void Dispose()
    {
        server?.Stop();
        // The store (its products from these tables' bundles and a purchase in progress) starts anew in the next test.
        Program.FreshStart();
        Engine.DataRoot = null;
        try { Directory.Delete(root, true); } catch (IOException) { }
    }

    /// <summary>Starts the program as Program does in a new process (no profile loaded yet): the scenes registered,
    /// the first one (the splash) loaded.</summary>
    protected void StartProgram()
    {
        Program.FreshStart();
        loadedScenes.Clear();
        Scenes.RegisterAll();
        SceneManager.sceneLoaded += (scene, mode) => loadedScenes.Add(scene.name);
        SceneManager.LoadScene(0);
    }

    /// <summary>How long RunUntil waits.</summary>
    protected virtual int TimeoutSeconds { get { return 20; } }

    /// <summary>Runs frames (in real time, so that the server's answers arrive) until done or the timeout has passed.</summary>
    protected bool RunUntil(Func<bool> done)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(TimeoutSeconds);
        while (!done() && DateTime.UtcNow < end)
        {
            Engine.Frame();
            Thread.Sleep(1);
        }
        return done();
    }

    protected static void RunFrames(int count)
    {
        for (int i = 0; i < count; i++) { Engine.Frame(); Thread.Sleep(1); }
    }

    protected static GameObject Find(string path)
    {
        return Engine.Objects().FirstOrDefault(g => g.activeInHierarchy && PathOf(g.transform).EndsWith(path));
    }

    protected static List<GameObject> FindAll(string path)
    {
        return Engine.Objects().Where(g => g.activeInHierarchy && PathOf(g.transform).EndsWith(path)).ToList();
    }

    protected static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

    protected static string TextAt(string path) { return Find(path)?.GetComponent<Text>().text; }

    protected static void Click(string path)
    {
        GameObject target = Find(path);
        Assert.True(target != null, "no active " + path);
        InputSimulator.Click(target);
    }

    /// <summary>A new device's first start is over once it reaches the first tutorial mission: by then the splash's
    /// own saves have answered, so a save made after it is not lost behind them.</summary>
    static bool FirstStartDone()
    {
        return SceneManager.GetActiveScene().name == Scenes.TutorialMatch;
    }

    /// <summary>A player made by a first start, then given on the server the finished tutorial, the name and what
    /// setup changes.</summary>
    protected void MakePlayer(string username, Action<ProfileData> setup = null)
    {
        MakePlayer(new Dictionary<string, int> { { "m_00_003", 3 } }, username, setup);
    }

    /// <summary>A player made by a first start, then given on the server the campaign stats, the name and what
    /// setup changes.</summary>
    protected void MakePlayer(Dictionary<string, int> campaignMissionStats, string username, Action<ProfileData> setup = null)
    {
        StartProgram();
        Assert.True(RunUntil(FirstStartDone));
        ProfileData profile = GlobalAppData.instance.playerProfile;
        profile.campaignMissionStats = campaignMissionStats;
        profile.username = username;
        setup?.Invoke(profile);
        bool? saved = null;
        GlobalAppData.instance.SaveProfileToServer(ok => saved = ok);
        Assert.True(RunUntil(() => saved.HasValue) && saved.Value);
    }

    /// <summary>The player's profile as the server holds it.</summary>
    protected ProfileData ServerProfile()
    {
        ProfileData profile = null;
        BackendManager.Instance.GetUserData((ok, p) => profile = p);
        Assert.True(RunUntil(() => profile != null));
        return profile;
    }
}
