// Tests of the game's tools (debug menu, entity test bench, swarm demo, mechanics bench, data-table uploader,
// sheet import) through the host's tool scenes and the frame loop; the server stand-in runs in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AlmeliaServer;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// These tests share the static Engine with the other "Engine" collection classes, so they do not
/// run in parallel with them.
/// </summary>
[Collection("Engine")]
public class ToolsTests : ProgramTestBase
{
    /// <summary>
    /// The server is not started here; the tests that need it start it with their own table folder.
    /// </summary>
    public ToolsTests() : base("tools-tests-", startServer: false)
    {
        // Registering the tool scenes lets Load resolve them by name.
        Scenes.RegisterAll();
    }

    static void Load(string scene)
    {
        // One frame after the load lets the scene's components start before the test touches them.
        SceneManager.LoadScene(scene);
        Engine.Frame();
    }

    /// <summary>Runs frames in real time until done, as the game does while it waits for the server.</summary>
    void WaitFor(Func<bool> done) { Assert.True(RunUntil(done), "timed out"); }

    /// <summary>
    /// This hides the base Click: the click goes through the command line, and the test fails if
    /// the command is refused.
    /// </summary>
    new static void Click(string path)
    {
        Assert.True(Commands.Run("click " + path));
    }

    static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    [Fact]
    public void UpdaterUploadsTheListedTablesOfDataTableToTheServer()
    {
        // The server starts with an empty table folder, so any unitData rows it holds later came
        // from the upload.
        Directory.CreateDirectory(Path.Combine(root, "tables"));
        StartServer(Path.Combine(root, "tables"));
        Engine.DataRoot = root;
        Directory.CreateDirectory(Path.Combine(root, "DataTable"));
        File.WriteAllText(Path.Combine(root, "DataTable", "unitData.json"), "[{\"uniqueID\":\"ud_9\",\"rarity\":2}]");
        // A table file that the updater does not list; the last assert expects the server never to
        // receive it.
        File.WriteAllText(Path.Combine(root, "DataTable", "unlisted.json"), "[{\"uniqueID\":\"x\"}]");
        Load(ToolsScenes.DataTableUpdater);
        // The test expects the UpdateAll button to show green once the scene has loaded.
        Assert.Equal(Color.green, GameObject.Find("UpdateAll").GetComponent<UnityEngine.UI.Image>().color);

        Click("UpdateAll");
        // The upload is asynchronous, so frames run until the server holds rows.
        WaitFor(() => server.Tables.Rows("unitData").Count > 0);

        Assert.Equal(2, (int)server.Tables.Row("unitData", "ud_9")["rarity"]);
        Assert.Empty(server.Tables.Rows("unlisted"));
    }

    [Fact]
    public void SheetImportJoinsEachRowsValuesAndRefusesAnEmptyRow()
    {
        Load(ToolsScenes.SheetImport);
        var logged = new List<string>();
        Application.logMessageReceived += (text, stack, type) => logged.Add(text);
        JsonData sheet = JsonMapper.ToObject("[{\"ItemID\":\"it_1\",\"name\":\"Sword\",\"price\":30},{\"instanceID\":7,\"name\":\"Shield\"}]");
        JsonData[] rows = Enumerable.Range(0, sheet.Count).Select(i => sheet[i]).ToArray();

        // The two rows have different keys; each row's values are joined with ':' in their own
        // order.
        Find<useData>().StoreDataAsStringData(rows, "Items");

        Assert.Equal(new[] { "COMPLETED RAW DATA : it_1:Sword:30", "COMPLETED RAW DATA : 7:Shield" }, logged);
        // A row with no values throws ArgumentOutOfRangeException rather than logging an empty
        // line.
        Assert.Throws<ArgumentOutOfRangeException>(() => Find<useData>().StoreDataAsStringData(new[] { JsonMapper.ToObject("{}") }, "Empty"));
    }

    [Fact]
    public void SheetImportSceneHandsTheSheetsRowsToUseData()
    {
        var logged = new List<string>();
        Application.logMessageReceived += (text, stack, type) => logged.Add(text);

        Load(ToolsScenes.SheetImport);

        // The expected rows come from the same unitData.json under DataRoot, one log line per row.
        JsonData sheet = JsonMapper.ToObject(File.ReadAllText(Path.Combine(Engine.DataRoot, "DataTable", "unitData.json")));
        var rows = logged.Where(line => line.StartsWith("COMPLETED RAW DATA : ")).ToList();
        Assert.Equal(sheet.Count, rows.Count);
        // Each line starts with the row's uniqueID, followed by True.
        Assert.StartsWith("COMPLETED RAW DATA : " + sheet[0]["uniqueID"] + ":True:", rows[0]);
    }

    /// <summary>The entity bench once its match is in (the server stand-in logs the player in): the Level has both players.</summary>
    void LoadBench()
    {
        StartServer(GameTables.FindDataFolder());
        Load(ToolsScenes.EntityIntegrationTest);
        // The bench counts as ready only once the Level exists and lists both players.
        WaitFor(() => Level.Instance != null && Level.Instance.Players != null && Level.Instance.Players.Count == 2);
    }

    [Fact]
    public void BenchUnitStopsWhenItsPathIsSwitchedOffAndWalksOnWhenSwitchedOn()
    {
        LoadBench();
        // A data unit, whose setup takes its player from the Level.
        EntityIntegrationTestUI.Instance.DropDownEntity.value = 4 + GlobalAppData.instance.units.FindIndex(u => u.uniqueID == "ud_1");
        // The "type" command fills the PosY field that Spawn reads.
        Assert.True(Commands.Run("type PosY -3"));
        Click("Spawn");
        Entity unit = EntityIntegrationTest.Instance.TestedEntity;
        // Deployed, it walks from its drop zone to the lane's first waypoint.
        Engine.RunFrames(75);
        Assert.True(unit.transform.position.y < -3.1f);

        Click("Deactivate");
        Vector3 stopped = unit.transform.position;
        Engine.RunFrames(30);
        // While the unit's path is switched off, its position stays exactly the same over 30
        // frames.
        Assert.Equal(stopped, unit.transform.position);

        Click("Activate");
        Engine.RunFrames(30);
        Assert.True(unit.transform.position.y < stopped.y);
    }

    [Fact]
    public void EntityTestBenchSpawnsTheChosenTestUnitForTheChosenPlayerAndDestroysIt()
    {
        LoadBench();
        var ui = EntityIntegrationTestUI.Instance;
        // The unit ids follow the test prefabs once the data has loaded.
        WaitFor(() => { ui.DropDownEntity.value = 4; return ui.DropDownEntity.captionText.text != "TestConquerPlatform"; });
        Assert.Equal(GlobalAppData.instance.units[0].uniqueID, ui.DropDownEntity.captionText.text);
        ui.DropDownEntity.value = 0;
        // The second player option is expected to give Player2 below.
        ui.DropDownPlayerToSpawnFor.value = 1;
        Assert.True(Commands.Run("type PosX 3"));
        Assert.True(Commands.Run("type PosY -2"));

        Click("Spawn");
        Entity tank = EntityIntegrationTest.Instance.TestedEntity;
        Assert.Equal("TestTank(Clone)", tank.name);
        Assert.Equal(new Vector3(3f, -2f, 0f), tank.transform.position);
        Assert.Equal(PlayerSlot.Player2, tank.Model.PlayerSlotBelongingTo);
        Assert.Equal(2000f, tank.Model.MaxHealth, 3);
        Assert.Same(GameObject.Find("MoveTarget"), tank.Model.MoveTarget);

        Click("Destroy");
        // Destroy only takes effect at the end of the frame. Unity's overloaded == then reports
        // the destroyed object as null, which Assert.Null would not detect.
        Engine.Frame();
        Assert.True(EntityIntegrationTest.Instance.TestedEntity == null);
    }

    [Fact]
    public void SwarmSendsOneDronePerSecondToEachFreeAttackPointAndADestroyedDroneFreesItsPoint()
    {
        Load(ToolsScenes.DroneSwarm);
        // Five seconds at one drone per second, plus 10 frames of margin.
        Engine.RunFrames(30 * 5 + 10);
        var drones = UnityEngine.Object.FindObjectsOfType<welvavel_swarm_drone_behaviour>();
        Assert.Equal(4, drones.Length);
        Assert.Equal(4, drones.Select(d => d.tgt).Distinct().Count());
        var first = drones.Single(d => d.tgt.name == "AttackPoint1");
        // The first drone out has reached its attack point, so its distance to it is 0.
        Assert.Equal(0f, Vector3.Distance(first.transform.position, first.tgt.position), 3);

        Click("DestroyRandomDrone");
        Engine.Frame();
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<welvavel_swarm_drone_behaviour>().Length);
        Assert.NotNull(GameObject.Find("Explosion(Clone)"));
        // 31 frames later the explosion is gone and a new drone has taken the freed point, back to
        // four.
        Engine.RunFrames(31);
        Assert.Null(GameObject.Find("Explosion(Clone)"));
        Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<welvavel_swarm_drone_behaviour>().Length);
    }

    [Fact]
    public void MechanicsBenchPushesTheTargetAndMovesTheSyncedMover()
    {
        Load(ToolsScenes.MechanicsTest);
        Entity target = Find<GravitonTest>().TargetEntity;

        Click("Push");
        Engine.RunFrames(30);

        // The push is expected to move the target only along x.
        Assert.True(target.transform.position.x > 0.5f);
        Assert.Equal(0f, target.transform.position.y);
        Assert.True(Find<TransformMoveTest>().transform.position.x > 0.9f);
    }

    [Fact]
    public void ClustersAreTheLargestGroupsOfUnitsAllWithinTwiceTheRadiusOfEachOther()
    {
        var units = new Dictionary<string, Vector3>
        {
            { "A", new Vector3(0f, 0f, 0f) }, { "B", new Vector3(3f, 0f, 0f) }, { "C", new Vector3(1.5f, 2f, 0f) },
            { "E", new Vector3(6.5f, 0f, 0f) }, { "D", new Vector3(20f, 0f, 0f) },
        };
        var entities = units.Select(u =>
        {
            var go = new GameObject(u.Key);
            go.transform.position = u.Value;
            return go.AddComponent<Entity>();
        }).ToList();
        // A null entry in the list checks that the clustering skips it.
        entities.Insert(2, null);

        // With a radius of 2, two units share a cluster when they are within 4 of each other. A–B
        // is 3, A–C 2.5, B–C 2.5 and B–E 3.5, but C–E is about 5.4 and A–E 6.5. So the clusters
        // are ABC and BE, and D stands alone.
        List<Cluster> clusters = ClusterSystem.CalculateClustersForEntities(entities, 2f);

        var found = clusters.Select(c => string.Concat(c.EntitiesInCluster.Select(e => e.name).OrderBy(n => n))).OrderBy(n => n);
        Assert.Equal(new[] { "ABC", "BE", "D" }, found);
        // The centre is the mean position: x = (0 + 3 + 1.5) / 3 = 1.5, y = (0 + 0 + 2) / 3 = 2/3.
        Assert.Equal(new Vector3(1.5f, 2f / 3f, 0f), clusters.Single(c => c.Elements.Count == 3).Centre);
    }

    [Fact]
    public void FiveBackPressesOpenTheDebugMenuWhichGrantsCoinsThroughTheServer()
    {
        StartServer(GameTables.FindDataFolder());
        GlobalAppData appData = new GameObject("GlobalAppData").AddComponent<GlobalAppData>();
        BackendManager backend = new GameObject("BackendManager").AddComponent<BackendManager>();
        // onlineServices is private, so the backend is wired in by reflection, as the inspector
        // would.
        typeof(GlobalAppData).GetField("onlineServices", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(appData, backend);
        bool? loggedIn = null;
        backend.StartLogin(ok => loggedIn = ok);
        WaitFor(() => loggedIn.HasValue);
        // This is the coin balance before the grant; the final wait checks for exactly 250 more.
        int coins = appData.playerProfile.softCurrency;
        // A match's analytics made the menu-less entry before the menu came.
        Assert.NotNull(DebugGUI.Instance);
        // The menu's part, as IntroScene builds it.
        Engine.RegisterScene("Menu", () => ToolsScenes.DebugMenu(SceneBuilder.Canvas("MenuCanvas")));
        SceneManager.LoadScene("Menu", LoadSceneMode.Additive);
        Engine.RunFrames(2);
        var menu = Engine.Objects().Select(g => g.GetComponent<GameManagerDebugUIHandler>()).Single(h => h != null);
        // The menu's object starts inactive.
        Assert.False(menu.gameObject.activeSelf);

        for (int i = 0; i < 4; i++) Commands.Run("back");
        Assert.False(menu.gameObject.activeSelf);
        // Four presses are not enough. After 70 frames pass, the test expects those presses to no
        // longer count, so the next five alone have to open the menu.
        Engine.RunFrames(70);
        for (int i = 0; i < 5; i++) Commands.Run("back");
        Assert.True(menu.UIRoot.activeInHierarchy);

        Assert.True(Commands.Run("type CurrencyInput 250"));
        Click("AddCoins");
        // The coins are granted through the server, so frames run until the profile shows the new
        // balance.
        WaitFor(() => appData.playerProfile.softCurrency == coins + 250);
    }
}
