// The match scenes that GameManager.LoadArena loads (the three scenes GameManager.GetSceneNameForGameMode names, which
// the missions and arenas name, the tutorial missions' "TutorialMatch", and GameManager.c_sceneGamePlay
// "OneVsOneMatch"): one map of two lanes with each player's headquarters and two bunkers, the waypoint graph the
// units walk, the drop zones bound to the bases, the AI's spawn spots and map areas; the synced Level with its player
// configs and the game mode's MatchDefinition; the camera, the intro, the HUD (cards in hand, energy bar, clock, hero
// displays with the local hero's unit portrait, battle points, health bars), the overlay's messages and the match-over
// screen. Domination and Conquest add conquerable towers between the lanes; Domination also the neutral laser towers
// and the dark tower.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneBuilder;

/// <summary>
/// Holds the builders for the match scenes; RegisterAll binds each scene name to Build with its
/// game mode, and Build puts together the map, the synced Level, the input, the camera and the HUD
/// in one pass.
/// </summary>
public static class MatchScene
{
	/// <summary>
	/// Built the same way as Siege, so this scene and "OneVsOneSiege2lanes" get identical maps and
	/// match rules.
	/// </summary>
	public const string Name = "OneVsOneMatch";
	public const string Siege = "OneVsOneSiege2lanes";
	public const string Domination = "OneVsOneDomination_02";
	public const string Conquest = "OneVsOneConquest";

	/// <summary>
	/// GameTime goes into level.GameTime and OverTime into the level's private overTime field.
	/// </summary>
	public const float GameTime = 180f, OverTime = 60f;

	/// <summary>
	/// The scene builders run only when their scene is loaded. By then this call has also
	/// registered the entity and HUD prefabs that BuildHud looks up by path.
	/// </summary>
	public static void RegisterAll()
	{
		Engine.RegisterScene(Name, () => Build(GameMode.Siege));
		Engine.RegisterScene(Siege, () => Build(GameMode.Siege));
		Engine.RegisterScene(Domination, () => Build(GameMode.Domination));
		Engine.RegisterScene(Conquest, () => Build(GameMode.Conquest));
		EntityPrefabs.RegisterAll();
		HudPrefabs.RegisterAll();
	}

	/// <summary>
	/// Creates a named child and places it at (x, y) in its parent's local space, with z kept at 0.
	/// </summary>
	static Transform At(string name, Transform parent, float x, float y)
	{
		Transform t = Object(name, parent).transform;
		t.localPosition = new Vector3(x, y, 0f);
		return t;
	}

	static T With<T>(T obj, System.Action<T> set) { set(obj); return obj; }

	/// <summary>
	/// The steps run in dependency order: the waypoints come before the drop zones that point at
	/// them, the drop zones before the player configs that link them, and the main camera before
	/// the HUD canvas that renders through it.
	/// </summary>
	public static void Build(GameMode mode)
	{
		Transform map = Object("Map").transform;

		// The camera looks at the whole map; a tap is turned into a map point by a ray onto the ground.
		Camera mainCamera = Add<Camera>("Main Camera");
		// The "MainCamera" tag is what lets Unity's Camera.main find this camera.
		mainCamera.tag = "MainCamera";
		mainCamera.orthographic = true;
		// An orthographic size of 14 shows 14 units above and below the centre, which matches the
		// ground's 28-unit height.
		mainCamera.orthographicSize = 14f;
		mainCamera.transform.position = new Vector3(0f, 0f, -10f);
		Camera camPlayer2 = Add<Camera>("CameraPlayer2", null, false);
		camPlayer2.orthographic = true;
		camPlayer2.orthographicSize = 14f;
		camPlayer2.transform.position = new Vector3(0f, 0f, -10f);
		// Rotated half a turn about the view axis. Player2's base at y 9.5 therefore appears at
		// the bottom of the screen, where Player1's base appears on the main camera.
		camPlayer2.transform.rotation = Quaternion.Euler(0f, 0f, 180f);
		GameObject ground = Object("Ground", map);
		// The ground gets its own layer so that InputHandler's LayerMask, built from it below,
		// makes the tap ray hit nothing but this collider.
		ground.layer = LayerMask.NameToLayer("Ground");
		// The 16 by 28 box reaches y ±14, so it covers both headquarters at y ±11.5 and every
		// waypoint.
		ground.AddComponent<BoxCollider>().size = new Vector3(16f, 28f, 1f);

		// Waypoints: a lane on each side from base to base.
		WaypointHandler waypoints = Add<WaypointHandler>("Waypoints", map);
		// Waypoints are kept by name so that the lane links, the drop zones and the initial paths
		// below can refer to them.
		var wp = new Dictionary<string, Waypoint>();
		// Each tuple is (name, x, y). B1 and B2 are the two bases at y -9.5 and 9.5, and each lane
		// has three points at y -4, 0 and 4, with x -4.5 on the left and 4.5 on the right.
		foreach (var p in new[] { ("B1", 0f, -9.5f), ("L1", -4.5f, -4f), ("L2", -4.5f, 0f), ("L3", -4.5f, 4f), ("R1", 4.5f, -4f), ("R2", 4.5f, 0f), ("R3", 4.5f, 4f), ("B2", 0f, 9.5f) })
		{
			Waypoint w = At(p.Item1, waypoints.transform, p.Item2, p.Item3).gameObject.AddComponent<Waypoint>();
			// A small trigger circle of radius 0.2 marks where a unit counts as having reached the
			// waypoint.
			CircleCollider2D touch = w.gameObject.AddComponent<CircleCollider2D>();
			touch.isTrigger = true;
			touch.radius = 0.2f;
			wp[p.Item1] = w;
		}
		waypoints.Waypoints = new List<Waypoint>(wp.Values);
		// These are the first waypoints of each lane as seen from either side: L1 and R1 next to
		// Player1, L3 and R3 next to Player2.
		waypoints.InitialWaypoints = new List<Waypoint> { wp["L1"], wp["R1"], wp["L3"], wp["R3"] };
		waypoints.Relations = new List<WaypointRelation>();
		// Two separate chains from base to base, one through L1–L3 and one through R1–R3. There is
		// no link between the lanes, so a unit stays on the lane it starts in.
		foreach (var r in new[] { ("B1", "L1"), ("L1", "L2"), ("L2", "L3"), ("L3", "B2"), ("B1", "R1"), ("R1", "R2"), ("R2", "R3"), ("R3", "B2") })
			waypoints.Relations.Add(new WaypointRelation(wp[r.Item1], wp[r.Item2], 0f));

		// Drop zones: each side's half of a lane, opened to whoever destroys the bunker bound to it.
		DropZone Zone(string name, float x, float y, float w, float h, Waypoint initial)
		{
			// Both players get the same initial waypoint for a zone, so a unit dropped there
			// starts at that waypoint whoever owns it.
			DropZone zone = Add<DropZone>(name, map);
			zone.transform.position = new Vector3(x, y, 0f);
			BoxCollider2D box = zone.gameObject.AddComponent<BoxCollider2D>();
			box.size = new Vector2(w, h);
			box.isTrigger = true;
			zone.LinkedDropZones = new List<DropZone>();
			zone.InitialWaypointsPerPlayer = new List<InitialWaypointsForPlayer>
			{
				new InitialWaypointsForPlayer { PlayerSlot = PlayerSlot.Player1, InitialPathWaypoints = new List<Waypoint> { initial } },
				new InitialWaypointsForPlayer { PlayerSlot = PlayerSlot.Player2, InitialPathWaypoints = new List<Waypoint> { initial } },
			};
			return zone;
		}
		// Example: DropZoneP1Left is centred at (-3.5, -7) and is 7 wide and 10 high, so it spans
		// x -7 to 0 and y -12 to -2. That is Player1's half of the left lane, from the
		// headquarters up to the middle.
		DropZone p1Left = Zone("DropZoneP1Left", -3.5f, -7f, 7f, 10f, wp["L1"]);
		DropZone p1Right = Zone("DropZoneP1Right", 3.5f, -7f, 7f, 10f, wp["R1"]);
		DropZone p2Left = Zone("DropZoneP2Left", -3.5f, 7f, 7f, 10f, wp["L3"]);
		DropZone p2Right = Zone("DropZoneP2Right", 3.5f, 7f, 7f, 10f, wp["R3"]);
		// Covers 14 by 26 around the centre and serves as TotalLevelDimensions, not as a zone that
		// is tied to a base.
		DropZone whole = Zone("LevelDimensions", 0f, 0f, 14f, 26f, wp["L2"]);

		// sign mirrors every base's y. Player1 uses 1, which puts its hq at y -11.5 and its
		// bunkers at y -8; Player2 uses -1, which puts them at 11.5 and 8.
		PlayerConfig Side(PlayerSlot slot, float sign, DropZone left, DropZone right)
		{
			Transform bases = Object(slot + "Bases", map).transform;
			BaseBuildingPosition Base(string id, string entity, float x, float y)
			{
				Transform location = At(id, bases, x, y * sign);
				// Each base gets empty lists, so no player building depends on another building.
				return new BaseBuildingPosition { Id = id, EntityId = entity, Location = location, AdditionalDataCollection = new List<StringToStringMapping>(), PlayerSideEntityDependencies = new List<string>() };
			}
			// The ids in DropZones match the base ids, so each bunker's definition carries the
			// half-lane zone that belongs to it, and the hq's carries none.
			return new PlayerConfig
			{
				Slot = slot,
				PlayerId = slot.ToString(),
				MaxHeroEnergy = 100,
				MaxEnergyPoints = 10,
				BaseBuildingPositions = new List<BaseBuildingPosition> { Base("hq", "ud_0_01", 0f, -11.5f), Base("bunkerL", "ud_0_02", -4.5f, -8f), Base("bunkerR", "ud_0_02", 4.5f, -8f) },
				DropZones = new List<DropZoneDefinition>
				{
					new DropZoneDefinition { Id = "hq", LinkedDropZones = new List<DropZone>() },
					new DropZoneDefinition { Id = "bunkerL", LinkedDropZones = new List<DropZone> { left } },
					new DropZoneDefinition { Id = "bunkerR", LinkedDropZones = new List<DropZone> { right } },
				},
			};
		}

		// The formations hold one, two and three offsets: a single point, a pair 1 unit apart, and
		// a triangle whose third point sits 0.6 behind.
		SpawnFormationsLevelDefinition formations = Add<SpawnFormationsLevelDefinition>("SpawnFormations", map);
		formations.SpawnFormations = new List<SpawnFormations>
		{
			new SpawnFormations { Positions = new List<Vector2> { Vector2.zero } },
			new SpawnFormations { Positions = new List<Vector2> { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) } },
			new SpawnFormations { Positions = new List<Vector2> { new Vector2(-0.6f, 0f), new Vector2(0.6f, 0f), new Vector2(0f, -0.6f) } },
		};

		// The AI's spots in its own half (Player2's side, y > 0), and the map areas it watches.
		GameObject spots = Object("AISpawnSpots", map);
		spots.tag = "AISpawnSpots";
		// Three lanes times five spot types gives 15 spots, named like "left_attack". The middle
		// lane's spots are shifted 1.5 to the right, so they sit at x 1.5.
		foreach (var lane in new[] { (Lane.left, -4.5f), (Lane.middle, 0f), (Lane.right, 4.5f) })
			foreach (var type in new[] { (UnitSpawnType.attack, 4.5f), (UnitSpawnType.normal, 5.5f), (UnitSpawnType.spawn, 6.5f), (UnitSpawnType.defence, 9.5f), (UnitSpawnType.plattformDefence, 3f) })
			{
				SpawnPositionInfo spot = At(lane.Item1 + "_" + type.Item1, spots.transform, lane.Item2 + (lane.Item1 == Lane.middle ? 1.5f : 0f), type.Item2).gameObject.AddComponent<SpawnPositionInfo>();
				spot.lane = lane.Item1;
				spot.type = type.Item1;
				spot.dropzone = Dropzone.start;
			}
		MapAreaHandler areas = Add<MapAreaHandler>("MapAreas", map);
		// Each tuple is (area, x, y, width, height). The three lane areas run the full 26-unit
		// height, and Center is a 14-wide band only 4 high across the middle.
		foreach (var a in new[] { (AreaPosition.LeftLane, -4.5f, 0f, 5f, 26f), (AreaPosition.MiddleLane, 0f, 0f, 4f, 26f), (AreaPosition.RightLane, 4.5f, 0f, 5f, 26f), (AreaPosition.Center, 0f, 0f, 14f, 4f) })
		{
			MapAreaElement area = At(a.Item1.ToString(), areas.transform, a.Item2, a.Item3).gameObject.AddComponent<MapAreaElement>();
			area.AreaPosition = a.Item1;
			BoxCollider2D box = area.gameObject.AddComponent<BoxCollider2D>();
			box.size = new Vector2(a.Item4, a.Item5);
			box.isTrigger = true;
			// The relay starts with an empty entity list, which it fills as entities enter the
			// trigger.
			area.gameObject.AddComponent<Triggerable2DColliderRelay>().EntitiesInCollider = new List<Entity>();
		}

		// The synced level and its helpers.
		Level level = Add<Level>("Level");
		// Player1's config comes first in the list and Player2's second.
		level.PlayerConfigs = new List<PlayerConfig> { Side(PlayerSlot.Player1, 1f, p1Left, p1Right), Side(PlayerSlot.Player2, -1f, p2Left, p2Right) };
		level.NeutralPlayerBuildings = new List<BaseBuildingPosition>();
		// A neutral drop zone definition "dropblock" is always present. Its linked list stays
		// empty.
		level.NeutralDropZones = new List<DropZoneDefinition> { new DropZoneDefinition { Id = "dropblock", LinkedDropZones = new List<DropZone>() } };
		level.MatchDefinition = Definition(mode);
		level.CamPlayer1 = mainCamera;
		level.CamPlayer2 = camPlayer2;
		level.MainCamera = mainCamera;
		level.Formations = formations;
		level.TotalLevelDimensions = whole;
		level.GameTime = GameTime;
		// overTime is set by name, unlike the public GameTime above.
		Set(level, "overTime", OverTime);
		level.ReconnectThreshold = 3f;
		level.IsTutorialMatch = false;
		// Siege builds no towers. The lambda fixes L2, the middle of the left lane, as the initial
		// waypoint of any drop zone that AddTowers creates.
		if (mode != GameMode.Siege) AddTowers(level, map, mode, (name, x, y, w, h) => Zone(name, x, y, w, h, wp["L2"]));

		// Each of these two handlers gets a PhotonView on its own object, so it has a view of its
		// own to sync through.
		Add<PhotonView>("MatchPhotonHandler").gameObject.AddComponent<MatchPhotonHandler>();
		Add<PhotonView>("SeededRandomizer").gameObject.AddComponent<SeededRandomizer>();
		Add<PlayerGlobalInputHandler>("PlayerInput");
		Add<AnalyticsDataManager>("Analytics");
		Add<AchievementDataMatchCollector>("AchievementDataMatchCollector");
		Add<MatchGamesparksHandler>("MatchGamesparksHandler");
		Add<CardDragHandler>("CardDrag");
		// The input object is created inactive and switched on only after its fields are filled.
		// This way Unity's Awake and OnEnable on it already see the drop handle, the mask and the
		// grid size.
		InputHandler input = Add<InputHandler>("Input", null, false);
		input.UnitDropHandle = Object("UnitDropHandle");
		// A kinematic body lets the drop handle be moved by code while physics does not push it.
		input.UnitDropHandle.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
		input.LayerMask = 1 << ground.layer;
		// Grid size passed to InputHandler. What it is used for is decided inside that class.
		input.GridSize = 0.5f;
		input.gameObject.SetActive(true);

		InGameCameraController cameraController = mainCamera.gameObject.AddComponent<InGameCameraController>();
		// Two camera points on the map's centre line, one at y -4 and one at y 4.
		cameraController.CameraPositions = new List<Transform> { At("CameraNear", map, 0f, -4f), At("CameraFar", map, 0f, 4f) };
		cameraController.EntityCamerasForPlayers = new List<Camera> { mainCamera, camPlayer2 };
		cameraController.MainAnimator = mainCamera.gameObject.AddComponent<Animator>();
		cameraController.MainAnimator.AddState("Intro");
		// Play lasts one second and then moves on to ZoomInFinished. Gameover does the same into
		// ZoomOutFinished, and each finishing state reports its StateId through
		// AnimatorEnteredState.
		cameraController.MainAnimator.AddState("Play", 1f, "ZoomInFinished");
		cameraController.MainAnimator.AddState("ZoomInFinished");
		cameraController.MainAnimator.AddState("Gameover", 1f, "ZoomOutFinished");
		cameraController.MainAnimator.AddState("ZoomOutFinished");
		cameraController.MainAnimator.AddBehaviour(new AnimatorEnteredState { StateId = "ZoomInFinished" }, "ZoomInFinished");
		cameraController.MainAnimator.AddBehaviour(new AnimatorEnteredState { StateId = "ZoomOutFinished" }, "ZoomOutFinished");

		BuildHud(mainCamera);
	}

	/// <summary>
	/// Siege counts bunkers. The tower modes count conquered towers, and Conquest also wins at once
	/// with 3 towers, which is every tower it builds. Domination's immediate win stays the
	/// destruction of the base.
	/// </summary>
	static MatchDefinition Definition(GameMode mode)
	{
		MatchConditionDefinition Cond(MatchConditionType type, int value = 0) { return new MatchConditionDefinition { ConditionType = type, ReferenceValue1 = value }; }
		if (mode == GameMode.Siege)
			return new MatchDefinition
			{
				ImmediateWinConditionSelection = Cond(MatchConditionType.PlayerBaseDestroyed),
				GoToOvertimeConditionSelection = Cond(MatchConditionType.PlayersEqualAmountOfBunkers),
				OvertimeWinConditionSelection = Cond(MatchConditionType.PlayerHasMoreBunkers),
			};
		return new MatchDefinition
		{
			ImmediateWinConditionSelection = mode == GameMode.Conquest ? Cond(MatchConditionType.PlayerOwnsAmountOfConqueredTowers, 3) : Cond(MatchConditionType.PlayerBaseDestroyed),
			GoToOvertimeConditionSelection = Cond(MatchConditionType.PlayersEqualAmountOfConqueredTowers),
			OvertimeWinConditionSelection = Cond(MatchConditionType.PlayerHasMoreConqueredTowers),
		};
	}

	/// <summary>Domination: one conquerable tower in the middle, a laser tower in each lane and the dark tower beside the
	/// left lane, which goes to the player who holds both laser towers and opens its drop zone to its holder; Conquest:
	/// one conquerable tower in each lane and one in the middle.</summary>
	static void AddTowers(Level level, Transform map, GameMode mode, System.Func<string, float, float, float, float, DropZone> zone)
	{
		Transform towers = Object("Towers", map).transform;
		// Every tower is added both as a neutral building and as a neutral drop zone definition
		// under the same id, so the two can be matched by id.
		void Place(string id, string entity, float x, List<string> dependencies, List<DropZone> zones)
		{
			level.NeutralPlayerBuildings.Add(new BaseBuildingPosition { Id = id, EntityId = entity, Location = At(id, towers, x, 0f), AdditionalDataCollection = new List<StringToStringMapping>(), PlayerSideEntityDependencies = dependencies });
			level.NeutralDropZones.Add(new DropZoneDefinition { Id = id, LinkedDropZones = zones });
		}
		// Conquest puts towers at x -4.5, 0 and 4.5, which are the left lane, the middle and the
		// right lane. Domination puts only one tower, at x 0.
		var xs = mode == GameMode.Conquest ? new[] { -4.5f, 0f, 4.5f } : new[] { 0f };
		for (int i = 0; i < xs.Length; i++)
			Place("tower" + i, "ud_7_04", xs[i], new List<string>(), new List<DropZone>());
		if (mode != GameMode.Domination) return;
		Place("laserL", "ud_7_02_1", -4.5f, new List<string>(), new List<DropZone>());
		Place("laserR", "ud_7_02_2", 4.5f, new List<string>(), new List<DropZone>());
		// The dark tower lists laserL and laserR as its dependencies. Its 3 by 4 drop zone centred
		// at x -6.5 spans x -8 to -5, just outside the left lane.
		Place("darkTower", "ud_7_01", -6.5f, new List<string> { "laserL", "laserR" }, new List<DropZone> { zone("DropZoneDarkTower", -6.5f, 0f, 3f, 4f) });
	}

	/// <summary>The HUD canvas: intro, cards in hand, energy bar, clock, hero displays, battle points, the
	/// dynamic elements' roots (health bars...), the overlay with the match-over screen.</summary>
	static void BuildHud(Camera mainCamera)
	{
		// Unity's EventSystem is needed before any of the EventTrigger entries added below can
		// receive pointer events.
		Add<EventSystem>("EventSystem");
		RectTransform canvas = Canvas("IngameCanvas");
		ToolsScenes.ClusterTest(canvas);
		IngameUI ui = canvas.gameObject.AddComponent<IngameUI>();
		ui.Canvas = canvas.GetComponent<Canvas>();
		// In ScreenSpaceCamera mode the HUD is drawn through the main camera.
		ui.Canvas.renderMode = RenderMode.ScreenSpaceCamera;
		ui.Canvas.worldCamera = mainCamera;
		DialogUIHandler dialog = Add<DialogUIHandler>("Dialogs", canvas);
		Wire(dialog, 0);

		MatchIntroScreenHandler intro = Add<MatchIntroScreenHandler>("Intro", canvas);
		intro.TxtLocalPlayerName = Text("LocalPlayer", intro.transform);
		intro.TxtOtherPlayerName = Text("OtherPlayer", intro.transform);
		intro.TxtArenaName = Text("Arena", intro.transform);
		intro.Animator = intro.gameObject.AddComponent<Animator>();
		intro.Animator.AddState("Hidden");
		// Show lasts 1.5 and then moves to Finished, where AnimatorFinished reports that the intro
		// is over.
		intro.Animator.AddState("Show", 1.5f, "Finished");
		intro.Animator.AddState("Finished");
		intro.Animator.AddBehaviour(new AnimatorFinished(), "Finished");

		RectTransform dynamicRoot = Object("DynamicElements", canvas).GetComponent<RectTransform>();
		// Every HUD element type gets a config with its prefab, which is loaded from the path that
		// HudPrefabs gives, and all of them share dynamicRoot as their parent.
		ui.UIElementConfigs = new List<UIElementConfig>();
		foreach (var element in HudPrefabs.Elements)
			ui.UIElementConfigs.Add(new UIElementConfig { Type = element.Key, Prefab = Resources.Load<GameObject>(element.Value), RootPos = dynamicRoot });

		// The hand along the bottom of the screen; a card is tapped to select it or dragged onto the map.
		PlayerCardsHandler cards = Add<PlayerCardsHandler>("Cards", canvas);
		// The hand's rect stretches over the whole canvas, so each card's anchor x below is a
		// fraction of the screen width.
		RectTransform hand = (RectTransform)cards.transform;
		hand.anchorMin = Vector2.zero;
		hand.anchorMax = Vector2.one;
		hand.sizeDelta = Vector2.zero;
		cards.CardHandlers = new List<IngameCardHandler>();
		// Four cards anchored at x 0.3, 0.475, 0.65 and 0.825. The preview card sits further left
		// at 0.1.
		for (int i = 0; i < 4; i++)
		{
			IngameCardHandler card = Card("Card" + i, cards.transform, 0.3f + 0.175f * i);
			// A fresh copy is taken on each pass because the lambdas would otherwise capture the
			// shared loop variable and all report 4.
			int pos = i;
			EventTrigger trigger = card.gameObject.AddComponent<EventTrigger>();
			trigger.triggers.Add(Entry(EventTriggerType.PointerClick, () => cards.CardClicked(pos)));
			trigger.triggers.Add(Entry(EventTriggerType.BeginDrag, () => cards.CardDragged(pos)));
			cards.CardHandlers.Add(card);
		}
		cards.PreviewCardHandler = Card("NextCard", cards.transform, 0.1f);
		Set(cards, "nextCardTF", Text("NextLabel", cards.transform));
		Wire(cards, 0);
		ui.PlayerCardsHandler = cards;
		ui.PlayerCardsBackDrop = Object("CardsBackdrop", canvas);
		ui.PlayerCardsBackDrop.AddComponent<Animator>();

		ui.PlayerCommanderDisplayHandler = Hero("PlayerHero", canvas, PlayerClientType.Local);
		Portrait(ui.PlayerCommanderDisplayHandler);
		ui.EnemyCommanderDisplayHandler = Hero("EnemyHero", canvas, PlayerClientType.Opponent);
		ui.Timer = Add<GameTimer>("Clock", canvas);
		Wire(ui.Timer, 0);
		ui.CommandPointsBar = Add<CommandoPointsBar>("EnergyBar", canvas);
		ui.CommandPointsBar.PlayerClientTypeToRepresent = PlayerClientType.Local;
		Set(ui.CommandPointsBar, "Splits", new List<RectTransform> { Object("Split", ui.CommandPointsBar.transform).GetComponent<RectTransform>() });
		ui.CommandPointsBar.CostIndicatorData = new CommandoPointsBar.UnitCostIndicatorData { Root = Object("CostIndicator", ui.CommandPointsBar.transform), ColorEnoughEnergy = Color.green, ColorInsufficientEnergy = Color.red };
		ui.CommandPointsBar.CostIndicatorData.ImgIndicator = ui.CommandPointsBar.CostIndicatorData.Root.AddComponent<Image>();
		Wire(ui.CommandPointsBar, 1);
		ui.GameIntroElementGOs = new List<GameObject>();
		ui.BattlePointersGO = Object("BattlePoints", canvas);
		ui.BattlePointersGO.AddComponent<Animator>();
		Set(ui, "BattlePointCounterP1", Text("Player", ui.BattlePointersGO.transform, "0"));
		Set(ui, "BattlePointCounterP2", Text("Enemy", ui.BattlePointersGO.transform, "0"));
		// The game over screen starts inactive.
		ui.GameOverScreen = Object("GameOverScreen", canvas, false);
		Wire(ui, 1);

		// The overlay: each view holds its message; the messages that come and go are shown by their animators' states.
		OverlayScreenHandler overlay = Add<OverlayScreenHandler>("Overlay", canvas);
		overlay.GameOverMenu = Object("GameOverMenu", overlay.transform, false);
		MatchOverUIHandler matchOver = Add<MatchOverUIHandler>("MatchOver", overlay.GameOverMenu.transform, false);
		Wire(matchOver, 0);
		overlay.MatchOverHandler = matchOver;
		// GameOverMenu is inactive at this point, so the OK button's Text can only be found by
		// passing true to include inactive children.
		Set(overlay, "okTF", Button("OK", overlay.GameOverMenu.transform, matchOver.ReturnToMenu, "OK").GetComponentInChildren<Text>(true));
		overlay.WaitingForPlayerMenu = Object("WaitingForPlayerMenu", overlay.transform);
		Set(overlay, "waitingForPlayerTF", Text("Text", overlay.WaitingForPlayerMenu.transform));
		overlay.ReconnectView = Object("ReconnectView", overlay.transform);
		Set(overlay, "connectionIssueTF", Text("Text", overlay.ReconnectView.transform));
		overlay.NotEnoughEnergyAnimator = Add<Animator>("NotEnoughEnergy", overlay.transform);
		overlay.NotEnoughEnergyAnimator.AddState("Hidden");
		// NotEnoughEnergy goes from Hidden to Show, shows its text for 1.5 and then returns to
		// Hidden.
		Set(overlay, "notEnoughTF", Shown(overlay.NotEnoughEnergyAnimator, "Show", 1.5f));
		overlay.OverTimeAnimator = Add<Animator>("OverTime", overlay.transform);
		overlay.OverTimeAnimator.AddState("Hidden");
		// OvertimeDisplayTime is read once, here, when the scene is built. It becomes the length
		// of the "overtime" state.
		Text overtime = Shown(overlay.OverTimeAnimator, "overtime", overlay.OvertimeDisplayTime);
		Set(overlay, "overTimeTF", overtime);
		// The NextPointWins text is a child of the overtime text, so it is shown and hidden
		// together with it.
		Set(overlay, "overTime2TF", Text("NextPointWins", overtime.transform));
		// The "energy" state has no text of its own. It only returns to Hidden after 1.5.
		overlay.OverTimeAnimator.AddState("energy", 1.5f, "Hidden");
		Wire(overlay, 0);
	}

	/// <summary>An animator's state that its trigger starts and that shows its text for the clip's length, then hides it.</summary>
	static Text Shown(Animator animator, string state, float length)
	{
		Text text = Text("Text", animator.transform);
		// The text starts hidden, so only ClipShows entering the state makes it visible.
		text.gameObject.SetActive(false);
		// When the state's length has run out it moves to Hidden. Leaving the state calls
		// ClipShows.OnStateExit, which hides the text again.
		animator.AddState(state, length, "Hidden");
		animator.AddBehaviour(new ClipShows { Shown = text.gameObject }, state);
		return text;
	}

	/// <summary>The clip's curve on the shown object's active flag: on while the state plays.</summary>
	sealed class ClipShows : StateMachineBehaviour
	{
		public GameObject Shown;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { Shown.SetActive(true); }

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { Shown.SetActive(false); }
	}

	static EventTrigger.Entry Entry(EventTriggerType type, System.Action action)
	{
		var entry = new EventTrigger.Entry { eventID = type };
		// The listener ignores the event data and calls the parameterless action.
		entry.callback.AddListener(data => action());
		return entry;
	}

	static IngameCardHandler Card(string name, Transform parent, float x)
	{
		IngameCardHandler card = Add<IngameCardHandler>(name, parent);
		RectTransform rect = (RectTransform)card.transform;
		// Both anchors are at the same point on the bottom edge. The card is 160 by 220 and its
		// centre is 130 above the bottom, so it spans 20 to 240.
		rect.anchorMin = rect.anchorMax = new Vector2(x, 0f);
		rect.sizeDelta = new Vector2(160f, 220f);
		rect.anchoredPosition = new Vector2(0f, 130f);
		Wire(card, 1);
		return card;
	}

	/// <summary>The local hero's unit portrait, left of the hand above the next card: pressed, tapped to select the hero
	/// unit or dragged onto the map.</summary>
	static void Portrait(HeroDisplayHandler hero)
	{
		// The hero panel stretches over the whole canvas, so the portrait's anchor is a fraction
		// of the screen.
		RectTransform panel = (RectTransform)hero.transform;
		panel.anchorMin = Vector2.zero;
		panel.anchorMax = Vector2.one;
		panel.sizeDelta = Vector2.zero;
		RectTransform portrait = (RectTransform)hero.HeroUnitSprite.transform;
		portrait.anchorMin = portrait.anchorMax = new Vector2(0.1f, 0f);
		portrait.sizeDelta = new Vector2(160f, 160f);
		// The portrait's centre is 330 up and it is 160 high, so it spans 250 to 410. That lies
		// just above the next card, which ends at 240.
		portrait.anchoredPosition = new Vector2(0f, 330f);
		EventTrigger trigger = portrait.gameObject.AddComponent<EventTrigger>();
		// Three separate entries send press, tap and drag to their own hero handlers.
		trigger.triggers.Add(Entry(EventTriggerType.PointerDown, hero.OnPointerDown));
		trigger.triggers.Add(Entry(EventTriggerType.PointerClick, hero.OnHeroUnitClicked));
		trigger.triggers.Add(Entry(EventTriggerType.BeginDrag, hero.OnHeroUnitDragged));
	}

	static HeroDisplayHandler Hero(string name, Transform parent, PlayerClientType type)
	{
		HeroDisplayHandler hero = Add<HeroDisplayHandler>(name, parent);
		hero.PlayerTypeRepresenting = type;
		hero.TxtMsgButtons = new List<Text>();
		HeroEnergyBarsHandler bars = Add<HeroEnergyBarsHandler>("EnergyBars", hero.transform);
		bars.PlayerClientToRepresent = type;
		bars.HeroEnergyBarElements = new List<HeroEnergyBarElement>();
		// Each hero display gets three energy bar elements.
		for (int i = 0; i < 3; i++)
		{
			HeroEnergyBarElement bar = Add<HeroEnergyBarElement>("Bar" + i, bars.transform);
			Wire(bar, 0);
			bars.HeroEnergyBarElements.Add(bar);
		}
		Wire(bars, 0);
		hero.HeroEnergyBarsHandler = bars;
		Wire(hero, 1);
		return hero;
	}
}
