// Tests of the menu's clan jobs (create, edit, search and join, info with the member ladder, leave, chat, card
// gifts, the global clan ladder, friendly battles): the host's scenes from the splash on, through the frame loop,
// against the game's server stand-in started in-process; the other clan members play through the server's own
// endpoints.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using AlmeliaServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zaltavik;

[Collection("Engine")]
public class MenuClanTests : IDisposable
{
    readonly string root;
    readonly GameServer server;

    public MenuClanTests()
    {
        root = Path.Combine(Path.GetTempPath(), "clan-tests-" + Guid.NewGuid().ToString("N"));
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

    // ---- the program, as StartTests starts it ----

    static void StartProgram()
    {
        Engine.Reset();
        Scenes.RegisterAll();
        SceneManager.LoadScene(0);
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

    static GameObject Find(string path)
    {
        return Engine.Objects().FirstOrDefault(g => g.activeInHierarchy && PathOf(g.transform).EndsWith(path));
    }

    static List<GameObject> FindAll(string path)
    {
        return Engine.Objects().Where(g => g.activeInHierarchy && PathOf(g.transform).EndsWith(path)).ToList();
    }

    static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

    static string TextAt(string path) { return Find(path)?.GetComponent<Text>().text; }

    static void Click(string path)
    {
        GameObject target = Find(path);
        Assert.True(target != null, "no active " + path);
        InputSimulator.Click(target);
    }

    static void Type(string path, string text) { InputSimulator.Type(Find(path).GetComponent<InputField>(), text); }

    /// <summary>The local player past the tutorial (level 2, where clans open), in the menu on the clan screen.</summary>
    void StartOnClanScreen(int trophies = 300)
    {
        StartProgram();
        Assert.True(RunUntil(() => GlobalAppData.instance != null && GlobalAppData.instance.playerProfile != null));
        ProfileData profile = GlobalAppData.instance.playerProfile;
        profile.campaignMissionStats = new Dictionary<string, int> { { "tut_03", 3 } };
        profile.username = "Hero42";
        profile.xp = 30;
        profile.trophies = trophies;
        bool? saved = null;
        GlobalAppData.instance.SaveProfileToServer(ok => saved = ok);
        Assert.True(RunUntil(() => saved == true));
        OpenMenuOnClanScreen();
    }

    static void OpenMenuOnClanScreen()
    {
        StartProgram();
        Assert.True(RunUntil(() => TextAt("Header/Profile/Name") == "Hero42"));
        Click("Footer/ClanButton");
        Assert.True(RunUntil(() => Find("ClanScreen/JoinCreate") != null || Find("ClanScreen/ClanMain") != null));
    }

    // ---- the other players, through the server's endpoints ----

    JsonObject Handle(string endpoint, JsonObject body)
    {
        JsonObject reply = server.Handle(endpoint, body.ToJsonString());
        Assert.True((int)reply["code"] == 200, endpoint + ": " + reply["status"]);
        return reply["data"] as JsonObject;
    }

    /// <summary>Another player with a name, trophies and two copies of ud_1; returns the session ticket.</summary>
    string OtherPlayer(string name, int trophies)
    {
        string ticket = Handle("LoginWithCustomID", new JsonObject { ["customID"] = name })["sessionTicket"].ToString();
        Handle("UpdateUserData", new JsonObject
        {
            ["sessionTicket"] = ticket,
            ["userData"] = new JsonObject { ["username"] = name, ["trophies"] = trophies, ["xp"] = 30 },
        });
        return ticket;
    }

    JsonObject Call(string ticket, string script, JsonObject param = null)
    {
        JsonObject data = Handle("CallCloudCode", new JsonObject { ["sessionTicket"] = ticket, ["scriptName"] = script, ["param"] = param ?? new JsonObject() });
        return JsonNode.Parse(data["rawResult"].ToString()) as JsonObject;
    }

    string CreateClan(string ticket, string name)
    {
        return Handle("UpsertClan", new JsonObject { ["sessionTicket"] = ticket, ["clanName"] = name, ["commandType"] = "cr", ["clanDesc"] = "" })["clanID"].ToString();
    }

    [Fact]
    public void CreateAClanWithAValidNameThenEditItsDescription()
    {
        StartOnClanScreen();
        Click("JoinCreate/Create");
        Assert.Equal("CREATE", TextAt("ClanCreatePopup/Header"));

        // Too short a name, then signs other than letters and digits: refused before the server.
        Type("ClanCreatePopup/NameInput", "abc");
        Click("ClanCreatePopup/Create");
        Assert.StartsWith("Unable to create clan", TextAt("MessagePopup/Body"));
        Click("MessagePopup/OK");
        Type("ClanCreatePopup/NameInput", "Iron Wolves");
        Click("ClanCreatePopup/Create");
        Assert.NotNull(Find("MessagePopup"));
        Click("MessagePopup/OK");

        Type("ClanCreatePopup/NameInput", "IronWolves");
        Type("ClanCreatePopup/DescriptionInput", "We bite");
        Click("ClanCreatePopup/Create");
        Assert.True(RunUntil(() => TextAt("ClanMain/ClanHeader/Name") == "IronWolves"));
        Assert.Null(Find("ClanCreatePopup"));
        Assert.False(string.IsNullOrEmpty(GlobalAppData.instance.playerProfile.clanID));

        // The owner edits the description through the info popup.
        Click("ClanMain/Info");
        Assert.True(RunUntil(() => TextAt("ClanInfoPopup/clanNameTF") == "IronWolves"));
        Assert.Equal("We bite", TextAt("ClanInfoPopup/clanDescriptionTF"));
        Click("ClanInfoPopup/Edit");
        Assert.Equal("EDIT", TextAt("ClanCreatePopup/Header"));
        Type("ClanCreatePopup/DescriptionInput", "We bite hard");
        Click("ClanCreatePopup/Create");
        Assert.True(RunUntil(() => Find("ClanCreatePopup") == null && Find("ClanMain/Info") != null));
        Click("ClanMain/Info");
        Assert.True(RunUntil(() => TextAt("ClanInfoPopup/clanDescriptionTF") == "We bite hard"));
    }
}
