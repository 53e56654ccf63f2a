// The tool scenes: the game's own test and editor tools, each in a scene of its own (the code names none, so the
// names are ours): DataTableUpdater (GameSparksDataUpdater), SheetImport (useData and the sheet plug-in's part), EntityIntegrationTest,
// DroneSwarm (welvavel_swarm_manager with its slider) and MechanicsTest (GravitonTest, TransformMoveTest).
// The debug menu is a part of IntroScene (DebugMenu below), the cluster finder a part of a match scene (ClusterTest);
// the debug menu's back-button gesture is the typed line `back`; `open SCENE` opens a tool scene as the editor would.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using TrueSync;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static SceneBuilder;

public static class ToolsScenes
{
	public const string DataTableUpdater = "DataTableUpdater", SheetImport = "SheetImport",
		EntityIntegrationTest = "EntityIntegrationTest", DroneSwarm = "DroneSwarm", MechanicsTest = "MechanicsTest";

	/// <summary>The uploader: the UpdateAll button and the tables it sends from data/DataTable.</summary>
	public static void BuildDataTableUpdater()
	{
		RectTransform canvas = Canvas("UpdaterCanvas");
		GameSparksDataUpdater updater = Add<GameSparksDataUpdater>("GameSparksDataUpdater");
		updater.gameObject.AddComponent<GameSparksUnity>().settings = ScriptableObject.CreateInstance<GameSparksSettings>();
		Set(updater, "tableList", new List<string> { "GlobalVariables", "unitData", "luckyBoxData", "specialOfferData", "rewardData" });
		Button("UpdateAll", canvas, updater.UpdateAll, "Update all");
	}

	/// <summary>The sheet import's receiver, and the sheet plug-in's part, which hands it the rows of a sheet.</summary>
	public static void BuildSheetImport()
	{
		SheetPlugIn plugIn = Add<SheetPlugIn>("SheetPlugIn");
		plugIn.Receiver = Add<useData>("SheetData");
		plugIn.Sheet = "unitData";
	}

	/// <summary>The entity test bench: the objects that stay across scenes, as the splash builds them (the data tables
	/// load), with the game manager's match config that of a single-player Siege match, as the debug menu gives a scene
	/// it loads; the seed, the tester with its move target, its UI, and the match scene's map and Level, which
	/// BenchMatch loads once the splash's part is done: the Level gives the players for the slots that a unit's setup reads,
	/// the map the drop zones and waypoints that a unit's path starts from.</summary>
	public static void BuildEntityIntegrationTest()
	{
		SplashScene.BuildLasting().CurrentMatchConfig = MatchConfig.GetMatchConfig(EntityIntegrationTest, GameMode.Siege, MatchType.SinglePlayer);
		Add<BenchMatch>("BenchMatch");
		Add<SeededRandomizer>("SeededRandomizer");
		EntityIntegrationTest tester = Add<EntityIntegrationTest>("EntityIntegrationTest");
		tester.MoveTarget = Object("MoveTarget");
		tester.MoveTarget.transform.position = new Vector3(0f, 10f, 0f);

		RectTransform canvas = Canvas("TestCanvas");
		// The bench's controls lie above the match it loads into itself.
		canvas.GetComponent<Canvas>().sortingOrder = 100;
		EntityIntegrationTestUI ui = canvas.gameObject.AddComponent<EntityIntegrationTestUI>();
		ui.DropDownEntity = Dropdown("Entity", canvas, TestUnits);
		ui.DropDowmBehaviour = Dropdown("Behaviour", canvas, "MoveAlongPath", "MoveDirect", "BehaviourTree", "Attacking", "Aggroable");
		ui.DropDownPlayerToSpawnFor = Dropdown("Player", canvas, "Player1", "Player2");
		ui.PosX = Input("PosX", canvas);
		ui.PosY = Input("PosY", canvas);
		ui.PosZ = Input("PosZ", canvas);
		Button("Spawn", canvas, ui.HandleSpawnUnitClicked, "Spawn");
		Button("Destroy", canvas, ui.HandleDestroyUnitClicked, "Destroy");
		Button("Activate", canvas, ui.HandleActivateBehaviourClicked, "Activate");
		Button("Deactivate", canvas, ui.HandleDeactivateBehaviourClicked, "Deactivate");
		foreach (string id in TestUnits)
			Engine.RegisterPrefab("Tests/" + id, () => TestUnit(id));
	}

	/// <summary>The splash's part for the bench: once the data tables are loaded, logs in as the splash does and, once the
	/// profile is loaded, loads the Siege match scene into the bench (its Level, players and map; the match runs there).</summary>
	class BenchMatch : MonoBehaviour
	{
		IEnumerator Start()
		{
			yield return new WaitUntil(() => GlobalAppData.instance.status == GlobalAppData.DataStatus.Ready);
			GlobalAppData.instance.GetBackendManager().StartLogin(success => { });
			yield return new WaitUntil(() => BackendManager.ProfileIsReady);
			SceneManager.LoadScene(MatchScene.Siege, LoadSceneMode.Additive);
		}
	}

	/// <summary>The test prefabs that EntityIntegrationTest has configs for.</summary>
	static readonly string[] TestUnits = { "TestTank", "TestBase", "TestFlying", "TestConquerPlatform" };

	/// <summary>A test unit: a bare entity with the behaviours the bench switches: FollowPath and GoToWaypoint (the view's Moving) for what moves, BehaviourTree, and Aggroable
	/// and Attacking with a weapon (the view's WeaponView) for the units whose config has one (TestTank, TestBase): Aggroable reads the primary weapon's config.</summary>
	static GameObject TestUnit(string id)
	{
		bool moves = id == "TestTank" || id == "TestFlying", armed = id == "TestTank" || id == "TestBase";
		Entity entity = BareEntity(id, moves ? RigidbodyType2D.Dynamic : RigidbodyType2D.Kinematic);
		GameObject go = entity.gameObject;
		go.layer = LayerMask.NameToLayer(id == "TestFlying" ? "Air" : moves ? "Ground" : "Building");
		go.AddComponent<EntityControlBehaviour_DeployTime>();
		go.AddComponent<EntityControlBehaviour_BehaviourTree>().BehaviourTreeId = moves ? "DummyUnit" : "DummyBuilding";
		if (moves)
		{
			EntityControlBehaviour_FollowPath path = go.AddComponent<EntityControlBehaviour_FollowPath>();
			path.unitCollider = go.GetComponent<CircleCollider2D>();
			path.waypointPrefab = Resources.Load<GameObject>(EntityPrefabs.TemporaryWaypoint);
			go.AddComponent<EntityControlBehaviour_GoToWaypoint>();
			go.AddComponent<EntityViewBehaviour_Moving>();
		}
		if (armed)
		{
			go.AddComponent<EntityControlBehaviour_Aggroable>().AggroRangeCollider = RangeSensor("Aggro", go.transform);
			AttackHandler weapon = RangeSensor("Weapon", go.transform).gameObject.AddComponent<AttackHandler>();
			weapon.RangeCollider = weapon.GetComponent<CircleCollider2D>();
			weapon.WeaponType = WeaponType.Primary;
			weapon.AttackPrefabs = new[] { Resources.Load<GameObject>(EntityPrefabs.Bullet) };
			weapon.AttackSpawnPositions = new[] { weapon.transform };
			weapon.EnemiesInRange = new List<Entity>();
			weapon.EntitiesInRange = new List<Entity>();
			entity.Model.AttackHandlers = new List<AttackHandler> { weapon };
			EntityControlBehaviour_Attacking attacking = go.AddComponent<EntityControlBehaviour_Attacking>();
			attacking.ActivationTypePerGameMode = new List<GameModeToActivationTypeMapping>();
			foreach (GameMode mode in System.Enum.GetValues(typeof(GameMode)))
				attacking.ActivationTypePerGameMode.Add(new GameModeToActivationTypeMapping { GameMode = mode, ActivationType = AttackActivationType.Always });
			EntityViewBehaviour_WeaponView view = go.AddComponent<EntityViewBehaviour_WeaponView>();
			view.MyAttackHandler = weapon;
			view.WeaponAttackEffects = new List<GameObject>();
			view.WeaponAttackEffectLocations = new List<Transform>();
		}
		return go;
	}

	/// <summary>A bare entity: model, controller and view on one body (a sprite, no art), with no behaviours.</summary>
	static Entity BareEntity(string id, RigidbodyType2D bodyType)
	{
		GameObject go = Object(id);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Rigidbody2D>().bodyType = bodyType;
		go.AddComponent<CircleCollider2D>().radius = 0.5f;
		go.AddComponent<Triggerable2DColliderRelay>().EntitiesInCollider = new List<Entity>();
		Entity entity = go.AddComponent<Entity>();
		entity.Model = go.AddComponent<EntityModel>();
		entity.Controller = go.AddComponent<EntityController>();
		entity.View = go.AddComponent<EntityView>();
		entity.Controller.Model = entity.View.Model = entity.Model;
		entity.Model.RootObject = go;
		entity.Model.GenericData = new SerializableDataCollection { SerializedDataFields = new List<SerializableDataCollection.SerializableDataFieldEntry>() };
		Wire(entity.Model, 0);
		Wire(entity.View, 0);
		return entity;
	}

	/// <summary>A range (aggro, weapon): a trigger circle on a kinematic body of its own, with its relay.</summary>
	static CircleCollider2D RangeSensor(string name, Transform parent)
	{
		Rigidbody2D body = Add<Rigidbody2D>(name, parent);
		body.bodyType = RigidbodyType2D.Kinematic;
		CircleCollider2D range = body.gameObject.AddComponent<CircleCollider2D>();
		range.isTrigger = true;
		body.gameObject.AddComponent<Triggerable2DColliderRelay>().EntitiesInCollider = new List<Entity>();
		return range;
	}

	/// <summary>The drone swarm: its attack points around the enemy ship, the drone and explosion prefabs, the scale slider.</summary>
	public static void BuildDroneSwarm()
	{
		GameObject ship = Object("EnemyShip");
		ship.AddComponent<SpriteRenderer>();
		ship.transform.position = new Vector3(0f, 8f, 0f);
		Transform swarmRoot = Object("Swarm", ship.transform).transform;
		Transform[] points = new Transform[4];
		for (int i = 0; i < points.Length; i++)
		{
			points[i] = Object("AttackPoint" + (i + 1), swarmRoot).transform;
			points[i].localPosition = Quaternion.Euler(0f, 0f, 90f * i) * new Vector3(2f, 0f, 0f);
		}
		Engine.RegisterPrefab("Scene/DroneSwarm/Drone", () => Add<SpriteRenderer>("Drone").gameObject.AddComponent<welvavel_swarm_drone_behaviour>().gameObject);
		Engine.RegisterPrefab("Scene/DroneSwarm/Explosion", () => Add<SpriteRenderer>("Explosion").gameObject);
		GameObject drone = Resources.Load<GameObject>("Scene/DroneSwarm/Drone");
		drone.GetComponent<welvavel_swarm_drone_behaviour>().speed = 4f;

		welvavel_swarm_manager swarm = Add<welvavel_swarm_manager>("SwarmManager");
		Set(swarm, "dronePrefab", drone);
		Set(swarm, "explosionPrefab", Resources.Load<GameObject>("Scene/DroneSwarm/Explosion"));
		Set(swarm, "timeBetweenSpawns", 1f);
		Set(swarm, "tgtTransforms", points);
		Set(swarm, "enemy", ship.transform);
		Set(swarm, "swarmRoot", swarmRoot);

		RectTransform canvas = Canvas("SwarmCanvas");
		slider scale = canvas.gameObject.AddComponent<slider>();
		scale.sm = swarm;
		scale.theSlider = Add<Slider>("ScaleSlider", canvas);
		scale.theSlider.minValue = 0.5f;
		scale.theSlider.maxValue = 1.5f;
		scale.theSlider.value = 1f;
		// The slider across the lower screen, the two buttons side by side above the ship.
		Place(scale.theSlider, 0f, -700f, 800f, 80f);
		Place(Button("DestroyEnemy", canvas, swarm.DestroyEnemy, "Destroy enemy"), -250f, 750f, 400f, 120f);
		Place(Button("DestroyRandomDrone", canvas, swarm.DestroyRandomDrone, "Destroy drone"), 250f, 750f, 400f, 120f);
	}

	/// <summary>Sizes a UI element and places its centre at (x, y) from the canvas centre.</summary>
	static void Place(Component element, float x, float y, float width, float height)
	{
		RectTransform rect = (RectTransform)element.transform;
		rect.sizeDelta = new Vector2(width, height);
		rect.anchoredPosition = new Vector2(x, y);
	}

	/// <summary>The physics and synced-transform bench: a unit that the graviton pushes, and a synced mover.</summary>
	public static void BuildMechanicsTest()
	{
		GravitonTest graviton = Add<GravitonTest>("GravitonTest");
		graviton.TargetEntity = BareEntity("Target", RigidbodyType2D.Dynamic);
		graviton.Direction = new Vector2(500f, 0f);

		TransformMoveTest mover = Add<TransformMoveTest>("TransformMoveTest");
		mover.gameObject.AddComponent<SpriteRenderer>();
		mover.Direction = new TSVector2(1, 0);
		mover.rotation = 45;
		mover.gameObject.AddComponent<TSCircleCollider2D>().radius = FP.One / 2;

		Button("Push", Canvas("MechanicsCanvas"), graviton.PushEntity, "Push");
	}

	/// <summary>The cluster finder, a part of a match scene (it reads the match's Level): the FindClusters button outlines
	/// the clusters of more than two units that the AI player's units form within 2 units of each other.</summary>
	public static void ClusterTest(Transform canvas)
	{
		ClusterSystemTest clusters = Add<ClusterSystemTest>("ClusterSystemTest");
		clusters.SlotToTest = PlayerSlot.Player2;
		clusters.TestRadius = 2f;
		clusters.ClusterSize = 2f;
		Button("FindClusters", canvas, clusters.FindClustersForAllEntitiesOfPlayer, "Find clusters");
	}

	/// <summary>The main menu's debug menu (IntroScene): its root, tagged MainMenuDebugUI, holds the DebugGUI entry and the
	/// back-button gesture (five presses within two seconds open it); the menu's panel loads a match scene, sets
	/// currencies, XP and medals on the server, and restarts, opens the maintenance popup or the campaign map.</summary>
	public static void DebugMenu(Transform canvas)
	{
		GameObject root = Object("DebugMenu", canvas);
		root.tag = "MainMenuDebugUI";
		GameManagerDebugHelper gesture = root.AddComponent<GameManagerDebugHelper>();
		gesture.BackButtonHitAmountToOpenDebugMenu = 5;
		gesture.TimeUntilBackButtonHitsReset = 2f;
		GameManagerDebugUIHandler menu = Add<GameManagerDebugUIHandler>("DebugUI", root.transform);
		Set(root.AddComponent<DebugGUI>(), "debugMenu", menu);
		menu.UIRoot = Object("Panel", menu.transform);
		Transform panel = menu.UIRoot.transform;
		menu.gameVersionTF = Text("Version", panel);
		menu.SceneNamesDropDown = Dropdown("Scenes", panel, MatchScene.Siege, MatchScene.Domination, MatchScene.Conquest);
		Button("LoadScene", panel, menu.OnLoadSelectedScene, "Load scene");
		Set(menu, "inputCurrency", Input("CurrencyInput", panel));
		Set(menu, "inputXP", Input("XPInput", panel));
		Set(menu, "inputMedals", Input("MedalsInput", panel));
		Set(menu, "campaignDifficulty", Add<Toggle>("CampaignDifficulty", panel));
		Button("AddCoins", panel, () => menu.AddCurrency((int)CurrencyType.SoftCurrency), "Add coins");
		Button("AddGems", panel, () => menu.AddCurrency((int)CurrencyType.HardCurrency), "Add gems");
		Button("SetXP", panel, () => menu.AddCurrency((int)CurrencyType.XP), "Set XP");
		Button("SetMedals", panel, () => menu.AddCurrency((int)CurrencyType.Medals), "Set medals");
		Button("Maintenance", panel, menu.TestMaintenance, "Maintenance");
		Button("Campaign", panel, menu.GotoCampaignScene, "Campaign");
		Button("Restart", panel, menu.OnRestartApp, "Restart");
		Button("Close", panel, () => DebugGUI.Instance.Close(), "Close");
	}

	/// <summary>The device's back button (Escape) as the typed line `back`, pressed for one frame; and `open SCENE`, the
	/// editor's opening of a scene to play it (the tool scenes): the program started anew, with that scene loaded first.</summary>
	public static void RegisterCommands()
	{
		Commands.Register("open", args =>
		{
			Program.Start(string.Join(" ", args));
			Engine.Frame();
		});
		Commands.Register("back", args =>
		{
			InputSimulator.SetKey(KeyCode.Escape, true);
			Engine.Frame();
			InputSimulator.SetKey(KeyCode.Escape, false);
			Engine.Frame();
		});
	}

	static Dropdown Dropdown(string name, Transform parent, params string[] options)
	{
		Dropdown dropdown = Add<Dropdown>(name, parent);
		dropdown.captionText = Text("Label", dropdown.transform);
		dropdown.AddOptions(new List<string>(options));
		return dropdown;
	}

	static InputField Input(string name, Transform parent)
	{
		InputField field = Add<InputField>(name, parent);
		field.textComponent = Text("Text", field.transform);
		field.text = "0";
		return field;
	}
}

/// <summary>The part of a sheet plug-in (not here) that the sheet import needs: once started, it hands the receiver the
/// rows of its sheet, a table of data/DataTable, as JsonData.</summary>
public class SheetPlugIn : MonoBehaviour
{
	public useData Receiver;
	public string Sheet;

	void Start()
	{
		JsonData rows = JsonMapper.ToObject(File.ReadAllText(Path.Combine(Engine.DataRoot, "DataTable", Sheet + ".json")));
		Receiver.StoreDataAsStringData(Enumerable.Range(0, rows.Count).Select(i => rows[i]).ToArray(), Sheet);
	}
}
