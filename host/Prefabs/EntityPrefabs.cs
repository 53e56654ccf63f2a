// The match's prefabs, built in code from a few shared recipes (ground or air unit, building, base, spell):
// "Units/<prefabId>" for each unit of the data table that Level.GetEntityPrefab loads, the projectiles and the
// waypoint their inspectors point at, and "Effects/AreaDamageIndicator" that AreaDamageHandler loads. Each entity has
// Entity + EntityModel + EntityController + EntityView, the control and view behaviours its kind needs, its body
// collider with its real size, sensor colliders (aggro, weapon range) on kinematic bodies of their own, a PhotonView.
using System.Collections.Generic;
using UnityEngine;
using Warzone.DefinitionStructs.Enums;
using static SceneBuilder;

public static class EntityPrefabs
{
	public const string Bullet = "Projectiles/Bullet";
	public const string Missile = "Projectiles/Missile";
	public const string TemporaryWaypoint = "Waypoints/Temporary";
	public const string AreaDamageIndicator = "Effects/AreaDamageIndicator";

	internal enum Kind { Unit, Building, Spell }

	/// <summary>The unit prefabs by prefab id: kind, body size, ranged (shoots bullets) or melee.</summary>
	static readonly Dictionary<string, (Kind kind, float size, bool ranged)> Units = new Dictionary<string, (Kind, float, bool)>
	{
		{ "ud_0_01", (Kind.Building, 2.4f, true) },
		{ "ud_0_02", (Kind.Building, 1.6f, true) },
		{ "ud_1", (Kind.Unit, 0.5f, true) },
		{ "ud_2", (Kind.Unit, 1f, true) },
		{ "ud_3", (Kind.Unit, 0.6f, true) },
		{ "ud_4", (Kind.Building, 1f, true) },
		{ "ud_5", (Kind.Unit, 0.5f, false) },
		{ "ud_6", (Kind.Spell, 0f, false) },
		{ "ud_7", (Kind.Spell, 0f, false) },
		{ "ud_8", (Kind.Unit, 1.2f, true) },
		{ "ud_9", (Kind.Unit, 1.4f, false) },
		{ "ud_7_04", (Kind.Building, 1.6f, true) },
	};

	public static void RegisterAll()
	{
		foreach (var unit in Units)
		{
			string id = unit.Key;
			var recipe = unit.Value;
			Engine.RegisterPrefab("Units/" + id, () => recipe.kind == Kind.Spell ? SpellPrefab(id) : EntityPrefab(id, recipe.kind, recipe.size, recipe.ranged));
		}
		UnitKindPrefabs.RegisterAll();
		Engine.RegisterPrefab(Bullet, () => Projectile<Bullet>("Bullet"));
		Engine.RegisterPrefab(Missile, MissilePrefab);
		Engine.RegisterPrefab(TemporaryWaypoint, () =>
		{
			Waypoint waypoint = Add<Waypoint>("TemporaryWaypoint");
			waypoint.tag = "Temporary";
			waypoint.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
			waypoint.GetComponent<CircleCollider2D>().radius = 0.3f;
			return waypoint.gameObject;
		});
		Engine.RegisterPrefab(AreaDamageIndicator, () => Object("AreaDamageIndicator"));
	}

	/// <summary>The parts every entity has: the entity's three halves, its body transform, a PhotonView.</summary>
	internal static Entity Core(string id, out EntityModel model, out EntityController controller, out EntityView view)
	{
		GameObject root = Object(id);
		Entity entity = root.AddComponent<Entity>();
		model = root.AddComponent<EntityModel>();
		controller = root.AddComponent<EntityController>();
		view = root.AddComponent<EntityView>();
		root.AddComponent<PhotonView>();
		entity.Model = model;
		entity.Controller = controller;
		entity.View = view;
		controller.Model = model;
		view.Model = model;
		model.RootObject = root;
		model.Body = Object("Body", root.transform);
		model.AttackHandlers = new List<AttackHandler>();
		model.MaterialsPerRenderer = new List<MaterialsForRendererDefintion>();
		model.MatchSideDependentElements = new List<StringToGameObjectMapping>();
		model.GenericData = new SerializableDataCollection { SerializedDataFields = new List<SerializableDataCollection.SerializableDataFieldEntry>() };
		model.RotateForEnemy = true;
		view.AudioSourcesMapping = new List<AudioSourceMapping>();
		view.PrefabMapping = new List<PrefabMapping>();
		return entity;
	}

	/// <summary>A trigger circle on its own kinematic body, so its contacts reach only its own object.</summary>
	internal static CircleCollider2D Sensor(string name, Transform parent)
	{
		GameObject go = Object(name, parent);
		go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
		CircleCollider2D circle = go.AddComponent<CircleCollider2D>();
		circle.isTrigger = true;
		go.AddComponent<Triggerable2DColliderRelay>().EntitiesInCollider = new List<Entity>();
		return circle;
	}

	/// <summary>A unit or building: its tree (by default the dummy one of its kind) and the projectile its weapons
	/// shoot when ranged (by default the bullet).</summary>
	internal static GameObject EntityPrefab(string id, Kind kind, float size, bool ranged, string tree = null, string projectile = Bullet)
	{
		unitData data = GlobalAppData.instance.unitsDictionary.ContainsKey(id) ? GlobalAppData.instance.unitsDictionary[id] : null;
		Entity entity = Core(id, out EntityModel model, out EntityController controller, out EntityView view);
		GameObject root = entity.gameObject;
		model.Body.AddComponent<SpriteRenderer>();
		bool building = kind == Kind.Building;
		root.layer = LayerMask.NameToLayer(building ? "Building" : data != null && data.unitType == "Air" ? "Air" : "Ground");

		Rigidbody2D body = root.AddComponent<Rigidbody2D>();
		body.bodyType = building ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
		body.mass = 5f;
		BoxCollider2D bodyCollider = root.AddComponent<BoxCollider2D>();
		bodyCollider.size = new Vector2(size, size);
		root.AddComponent<Triggerable2DColliderRelay>().EntitiesInCollider = new List<Entity>();

		root.AddComponent<EntityControlBehaviour_DeployTime>();
		bool conquerable = id == "ud_7_04";
		// A neutral building (ud_7_*) goes to the side that destroys it, and the switch leaves it destroyed for the
		// one who had it, so Player counts it down there.
		bool neutral = id.StartsWith("ud_7_");
		root.AddComponent<EntityControlBehaviour_KillEffectHandler>().Type = neutral ? DestroyBehaviourType.SwitchSide : DestroyBehaviourType.DestroyUnit;
		model.DestroyOnSwitchPlayer = neutral;
		if (conquerable)
		{
			// The conquer area is a trigger on the tower's own body, so the tower never counts as its own occupant.
			GameObject area = Object("ConquerArea", root.transform);
			CircleCollider2D circle = area.AddComponent<CircleCollider2D>();
			circle.isTrigger = true;
			circle.radius = 2.5f;
			var conquer = root.AddComponent<EntityControlBehaviour_Conquerable>();
			conquer.ConquerAreaColliderRelay = area.AddComponent<Triggerable2DColliderRelay>();
			conquer.ConquerAreaColliderRelay.EntitiesInCollider = new List<Entity>();
			conquer.GainSpeed = 0.5f;
			conquer.LooseSpeed = 0.5f;
			// Destroyed for its old owner by a switch, the tower recovers for the new owner.
			root.AddComponent<EntityControlBehaviour_RecoverAfterPlayerSwitch>();
			root.AddComponent<EntityViewBehaviour_ConquerBarView>();
		}
		root.AddComponent<EntityControlBehaviour_BehaviourTree>().BehaviourTreeId = tree ?? (conquerable ? "TheDarkTower" : building ? "DummyBuilding" : "DummyUnit");
		string[] attacks = data == null || string.IsNullOrEmpty(data.attacks) ? new string[0] : data.attacks.Split(':');
		if (attacks.Length > 0)
		{
			var attacking = root.AddComponent<EntityControlBehaviour_Attacking>();
			attacking.ActivationTypePerGameMode = new List<GameModeToActivationTypeMapping>();
			foreach (GameMode mode in System.Enum.GetValues(typeof(GameMode)))
				attacking.ActivationTypePerGameMode.Add(new GameModeToActivationTypeMapping { GameMode = mode, ActivationType = AttackActivationType.Always });
		}
		if (data != null && data.lifetime > 0)
			root.AddComponent<EntityControlBehaviour_LooseHealth>();
		var hpBar = root.AddComponent<EntityViewBehaviour_HPBarView>();
		hpBar.ShowType = HPBarShowType.OnDeploy;
		// A neutral building's bar stays through its destroyed spells between owners.
		if (neutral) hpBar.DestroyType = HPBarDestroyType.FadeOut;

		if (!building)
		{
			var path = root.AddComponent<EntityControlBehaviour_FollowPath>();
			path.unitCollider = bodyCollider;
			path.waypointPrefab = Resources.Load<GameObject>(TemporaryWaypoint);
			root.AddComponent<EntityControlBehaviour_Aggroable>().AggroRangeCollider = Sensor("Aggro", root.transform);
			root.AddComponent<EntityViewBehaviour_Moving>();
			root.AddComponent<EntityControlBehaviour_CanConquer>();
		}

		for (int i = 0; i < attacks.Length; i++)
		{
			CircleCollider2D range = Sensor("Weapon" + i, root.transform);
			AttackHandler handler = range.gameObject.AddComponent<AttackHandler>();
			handler.AttackId = attacks[i];
			handler.RangeCollider = range;
			handler.WeaponType = i == 0 ? WeaponType.Primary : WeaponType.Secondary;
			handler.WeaponIndex = i;
			handler.AttackPrefabs = ranged ? new[] { Resources.Load<GameObject>(projectile) } : new GameObject[0];
			handler.AttackSpawnPositions = new[] { range.transform };
			handler.EnemiesInRange = new List<Entity>();
			handler.EntitiesInRange = new List<Entity>();
			model.AttackHandlers.Add(handler);
			var weaponView = root.AddComponent<EntityViewBehaviour_WeaponView>();
			weaponView.MyAttackHandler = handler;
			weaponView.WeaponAttackEffects = new List<GameObject>();
			weaponView.WeaponAttackEffectLocations = new List<Transform>();
		}
		return root;
	}

	/// <summary>A spell: a missile flies from above the drop point onto it and deals its area effect there; or, aimed
	/// at the strongest enemies in its range, a projectile strikes each of up to `targets` of them.</summary>
	internal static GameObject SpellPrefab(string id, StartingPositionType start = StartingPositionType.RelativePosition, string projectile = Missile, int targets = 1)
	{
		Entity entity = Core(id, out EntityModel model, out EntityController controller, out EntityView view);
		Transform root = entity.transform;
		var shoot = root.gameObject.AddComponent<EntityControlBehaviour_ShootProjectile>();
		shoot.StartingPositionType = start;
		shoot.DistributionType = DamamgeDistributionType.OnlyFirst;
		shoot.EffectLength = EffectLength.OnlyOnce;
		shoot.ProjectilePrefab = Resources.Load<GameObject>(projectile);
		shoot.DamageAreaIndicator = Object("DamageArea", root);
		shoot.RelativeStartingTransforms = new List<Transform>();
		shoot.RelativeTargetPositions = new List<Transform>();
		shoot.SpawnDelays = new List<float>();
		for (int i = 0; i < targets; i++)
		{
			shoot.RelativeStartingTransforms.Add(Object("Launch", root).transform);
			shoot.RelativeStartingTransforms[i].localPosition = new Vector3(0f, -6f, 0f);
			shoot.RelativeTargetPositions.Add(Object("Target", root).transform);
			shoot.SpawnDelays.Add(i * 0.2f);
		}
		shoot.WaitAfterLastMissileBeforeDestroy = 0.5f;
		return root.gameObject;
	}

	internal static GameObject Projectile<T>(string name) where T : ProjectileBase
	{
		T projectile = Add<T>(name);
		Set(projectile, "Speed", 8f);
		Set(projectile, "Lifetime", 5f);
		projectile.ProjectileBody = Object("Body", projectile.transform);
		return projectile.gameObject;
	}

	static GameObject MissilePrefab()
	{
		GameObject missile = Projectile<Missile>("Missile");
		Set(missile.GetComponent<Missile>(), "ProjectileHeightCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f)));
		Set(missile.GetComponent<Missile>(), "ProjectileRotationCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0f)));
		return missile;
	}
}
