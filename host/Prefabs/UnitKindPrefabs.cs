// The prefabs of the unit kinds beyond the plain recipes of EntityPrefabs: each starts from EntityPrefabs' unit,
// building or bare entity and adds the control and view behaviours of its kind with the inspector fields they read
// (spawn points, drop pods, animators whose clip events call the behaviours, markers), art a blank placeholder.
using System;
using System.Collections.Generic;
using UnityEngine;
using Warzone.DefinitionStructs.Enums;
using static SceneBuilder;
using static EntityPrefabs;

public static class UnitKindPrefabs
{
	static readonly Dictionary<string, Func<string, GameObject>> Builders = new Dictionary<string, Func<string, GameObject>>
	{
		{ "ud_1_01", id => EntityPrefab(id, Kind.Unit, 0.5f, false, "MeleeTrooper") },
		{ "ud_1_07", Minion },
		{ "ud_2_01", Carrier },
		{ "ud_2_05", Barracks },
		{ "ud_1_08", id => EntityPrefab(id, Kind.Unit, 0.5f, true) },
		{ "ud_3_08", DropPods },
		{ "ud_3_07", DropMech },
		{ "ud_1_04", SiegeMech },
		{ "ud_3_01", Nuke },
		{ "ud_3_02", PhosphorCloud },
		{ "ud_3_03", BlackHole },
		{ "ud_2_06", Shield },
		{ "ud_1_06", Warden },
		{ "ud_3_04", EnergySurge },
		{ "ud_2_02", EnergyMaker },
		{ "ud_1_02", Artillery },
		{ "ud_1_03", Lancer },
		{ "ud_2_03", RocketTower },
		{ "ud_3_05", id => SpellPrefab(id, StartingPositionType.StrongestTargetsPos, DelayedStrike, 3) },
		{ "ud_7_01", DarkTower },
		{ "ud_7_02_1", LaserTower },
		{ "ud_7_02_2", LaserTower },
	};

	public const string Laser = "Projectiles/Laser";
	public const string Beam = "Projectiles/Beam";
	public const string DelayedStrike = "Projectiles/DelayedStrike";

	public static void RegisterAll()
	{
		foreach (var builder in Builders)
		{
			string id = builder.Key;
			Func<string, GameObject> build = builder.Value;
			Engine.RegisterPrefab("Units/" + id, () => build(id));
		}
		Engine.RegisterPrefab(Laser, () =>
		{
			GameObject laser = Projectile<global::Laser>("Laser");
			Set(laser.GetComponent<global::Laser>(), "lineRenderer", laser.AddComponent<LineRenderer>());
			return laser;
		});
		Engine.RegisterPrefab(Beam, () =>
		{
			// The beam's fire clip deals its damage along its line halfway through, then finishes.
			GameObject beam = Projectile<AnimatedProjectile>("Beam");
			Animator animator = Animated(beam, "idle");
			animator.AddState("fire", 0.4f, "done");
			animator.AddEvent("fire", 0.2f, "HandleAniDealDamageEvent");
			FinishedState(animator, "done");
			beam.GetComponent<AnimatedProjectile>().ProjectileAnimator = animator;
			return beam;
		});
		Engine.RegisterPrefab(DelayedStrike, () =>
		{
			GameObject strike = Projectile<DelayedDirektStrike>("DelayedStrike");
			strike.GetComponent<DelayedDirektStrike>().Delay = 1;
			return strike;
		});
	}

	/// <summary>An empty child at a local position, as the inspector's transforms are.</summary>
	static Transform Point(string name, Transform parent, float x, float y)
	{
		Transform point = Object(name, parent).transform;
		point.localPosition = new Vector3(x, y, 0f);
		return point;
	}

	/// <summary>An animator with its default state; the other states are added by the caller.</summary>
	static Animator Animated(GameObject go, string defaultState, float length = 0f, string next = null)
	{
		Animator animator = go.AddComponent<Animator>();
		animator.AddState(defaultState, length, next);
		return animator;
	}

	/// <summary>The state an animation ends in, whose AnimatorFinished tells the owner it has finished.</summary>
	static void FinishedState(Animator animator, string state)
	{
		animator.AddState(state);
		animator.AddBehaviour(new AnimatorFinished(), state);
	}

	/// <summary>The stat mods of the unit's data row go on it when it has deployed (a ticking spawn or produce stat).</summary>
	static void StatModsOnDeploy(GameObject root)
	{
		root.AddComponent<EntityControlBehaviour_AddStatMod>().AddType = AddType.OnDeploymentFinished;
	}

	/// <summary>A building that spawns its data's spawn unit on deploy and at each tick of its SpawnUnit stat.</summary>
	static GameObject Barracks(string id)
	{
		GameObject root = Building(id, 1.4f);
		var spawn = root.AddComponent<EntityControlBehaviour_SpawnUnits>();
		spawn.SpawnTriggerType = SpawnTriggerType.OnSpawnInterval;
		spawn.spawnUnitPosition = Point("SpawnPoint", root.transform, 0f, 1.2f);
		StatModsOnDeploy(root);
		var view = root.AddComponent<EntityViewBehaviour_SpawnView>();
		view.SpawnViewType = SpawnViewType.Animation;
		view.SpawnAnimator = Animated(root.GetComponent<EntityModel>().Body, "idle");
		view.SpawnAnimator.AddState("spawn", 0.5f, "idle");
		return root;
	}

	/// <summary>A carrier: its hangar fills at each ProduceUnit tick up to its data's maxMinions; its ExitMinion weapon
	/// launches one drone a shot while an enemy is in range; the swarm follows the target.</summary>
	static GameObject Carrier(string id)
	{
		GameObject root = Building(id, 1.6f);
		var control = root.AddComponent<EntityControlBehaviour_MinionControl>();
		control.SpawnOnDeploy = false;
		control.SpawnTriggerType = SpawnTriggerType.OnAnimationEvent;
		control.spawnUnitPosition = Point("HangarDoor", root.transform, 0f, 1f);
		control.MinionsInPlay = new List<Entity>();
		GameObject swarm = Object("Swarm", root.transform);
		Animated(swarm, "idle");
		control.SwarmAnimationObject = swarm;
		control.SwarmAnimationFollowObject = swarm.AddComponent<FollowObject>();
		control.SwarmPositions = new List<SwarmPosition>();
		for (int i = 0; i < 3; i++)
			control.SwarmPositions.Add(new SwarmPosition { SwarmTargetPos = Point("SwarmPos" + i, swarm.transform, i - 1f, -0.8f) });
		StatModsOnDeploy(root);
		root.AddComponent<EntityViewBehaviour_HangarView>();
		return root;
	}

	/// <summary>A carrier's drone: it flies to its swarm slot and takes its master's target, so it walks no lane and
	/// looks for no aggro of its own.</summary>
	static GameObject Minion(string id)
	{
		GameObject root = EntityPrefab(id, Kind.Unit, 0.4f, true);
		UnityEngine.Object.DestroyImmediate(root.GetComponent<EntityControlBehaviour_FollowPath>());
		UnityEngine.Object.DestroyImmediate(root.GetComponent<EntityControlBehaviour_Aggroable>());
		root.GetComponent<EntityModel>().AttackHandlers.ForEach(handler => handler.MinionControlled = true);
		root.AddComponent<EntityControlBehaviour_Minion>();
		root.GetComponent<EntityViewBehaviour_Moving>().IsMinion = true;
		return root;
	}

	/// <summary>A bare entity (no body, as a spell's): the three halves and a PhotonView.</summary>
	static GameObject Bare(string id, out EntityModel model)
	{
		Entity entity = Core(id, out model, out EntityController controller, out EntityView view);
		return entity.gameObject;
	}

	/// <summary>Three pods launched at random delays: each falls (its clip's event calls spawnTrooper on the pod's
	/// DropPodEventReceiver) and releases the data's spawn unit where it lands.</summary>
	static GameObject DropPods(string id)
	{
		GameObject root = Bare(id, out EntityModel model);
		var handler = root.AddComponent<EntityControlBehaviour_DropPodHandler>();
		handler.MaxDelay = 0.6f;
		handler.WaitTimeAfterLastDrop = 2f;
		handler.DropPodGos = new List<GameObject>();
		var view = root.AddComponent<EntityViewBehaviour_DropPodView>();
		view.DropPodMainAnimtors = new List<Animator>();
		view.RangeIndicator = Object("RangeIndicator", root.transform);
		for (int i = 0; i < 3; i++)
		{
			GameObject pod = Point("DropPod" + i, root.transform, (i - 1) * 1.2f, i == 1 ? 0.8f : 0f).gameObject;
			pod.SetActive(false);
			Animator animator = Animated(pod, "fall", 0.8f, "landed");
			animator.AddState("landed");
			animator.AddEvent("fall", 0.7f, "spawnTrooper");
			DropPodEventReceiver receiver = pod.AddComponent<DropPodEventReceiver>();
			receiver.Handler = handler;
			receiver.DropPodIndex = i;
			handler.DropPodGos.Add(pod);
			view.DropPodMainAnimtors.Add(animator);
		}
		var sounds = root.AddComponent<EntityViewBehaviour_SoundManagerView>();
		sounds.Type = EntityViewBehaviour_SoundManagerView.PlayType.Event;
		sounds.SfxElememts = new List<EntityViewBehaviour_SoundManagerView.AudioElement>
		{
			new EntityViewBehaviour_SoundManagerView.AudioElement { Sfx = Sound("AllLandedSound", root.transform), LinkedEventName = "AllDropPodsDropped" },
		};
		return root;
	}

	/// <summary>The mech's drop: its falling mech and shadow hide on landing and the data's spawn unit stands there.</summary>
	static GameObject DropMech(string id)
	{
		GameObject root = Bare(id, out EntityModel model);
		var handler = root.AddComponent<EntityControlBehaviour_DropMechHandler>();
		handler.MechSKGroup = Object("MechSKGroup", model.Body.transform);
		handler.Shadow = Object("Shadow", model.Body.transform);
		return root;
	}

	static AudioSource Sound(string name, Transform parent)
	{
		return Object(name, parent).AddComponent<AudioSource>();
	}

	/// <summary>A spell's launch and impact sounds.</summary>
	static (AudioSource launch, AudioSource impact) LaunchAndImpactSounds(Transform root)
	{
		return (Sound("LaunchSound", root), Sound("ImpactSound", root));
	}

	/// <summary>A nuke: launched from the owner's silo once its handler locks the animator, the launch clip's event
	/// deals the area damage, and the finished state ends it. A ghost's animator stays idle.</summary>
	static GameObject Nuke(string id)
	{
		GameObject root = Bare(id, out EntityModel model);
		Animator animator = Animated(root, "idle");
		animator.AddState("launch", 2f, "done");
		FinishedState(animator, "done");
		animator.AddTransition("idle", "launch", a => a.GetBool("lock"));
		animator.AddEvent("launch", 1.9f, "DealDamage");
		GameObject indicator = Object("Indicator", root.transform);
		var handler = root.AddComponent<EntityControlBehaviour_NukeHandler>();
		handler.MainAnimator = animator;
		handler.NukeLevel = 1;
		handler.LaunchNukeObject = Object("LaunchNuke", root.transform);
		handler.DelayBeforeDestroy = 0.5f;
		handler.Indicator = indicator;
		var ghost = root.AddComponent<EntityViewBehaviour_NukeGhostView>();
		ghost._usedByGhost = true;
		ghost.MainAnimator = animator;
		ghost.NukeLevel = 1;
		ghost.Indicator = indicator;
		root.AddComponent<EntityViewBehaviour_MainBaseSiloControl>().ControlledSilo = ControlledSilo.Left;
		var sounds = root.AddComponent<EntityViewBehaviour_NukeSoundHandler>();
		(sounds.LaunchSound, sounds.ImpactSound) = LaunchAndImpactSounds(root.transform);
		return root;
	}

	/// <summary>A burning cloud: a ghost shows its radius; the real one hits its area each attack interval of its
	/// lifetime, then its animator's stop state ends it.</summary>
	static GameObject PhosphorCloud(string id)
	{
		GameObject root = Bare(id, out EntityModel model);
		var handler = root.AddComponent<EntityControlBehaviour_PhosphorCloudHandler>();
		handler._usedByGhost = true;
		handler.PosIndicator = Object("PosIndicator", root.transform);
		handler.DamageIndicator = Object("DamageIndicator", root.transform, false);
		handler.EffectObject = Object("Effect", root.transform, false);
		handler.DamageAnimator = Animated(handler.EffectObject, "burn");
		handler.DamageAnimator.AddState("stop", 0.5f, "stopped");
		FinishedState(handler.DamageAnimator, "stopped");
		var sounds = root.AddComponent<EntityViewBehaviour_PhosphorSoundHandler>();
		(sounds.LaunchSound, sounds.ImpactSound) = LaunchAndImpactSounds(root.transform);
		return root;
	}

	/// <summary>A black hole: its spawn clip's event (the impact) stuns the enemies in its outer range, then it pulls
	/// and damages them each attack interval until its lifetime ends and its die state has played.</summary>
	static GameObject BlackHole(string id)
	{
		GameObject root = Bare(id, out EntityModel model);
		Animator animator = Animated(root, "idle");
		animator.AddState("spawn", 0.5f, "active");
		animator.AddEvent("spawn", 0.4f, "HandleEventWithName", "BlackHoleImpactAnimationEvent");
		animator.AddState("active");
		animator.AddState("die", 0.5f, "dead");
		FinishedState(animator, "dead");
		Triggerable2DColliderRelay relay = Sensor("PullRange", root.transform).GetComponent<Triggerable2DColliderRelay>();
		var handler = root.AddComponent<EntityControlBehaviour_BlackHoleHandler>();
		handler.BlackHoleAnimator = animator;
		handler.ImpactMarker = Object("ImpactMarker", root.transform);
		handler.PositionMarker = Object("PositionMarker", root.transform);
		handler.ColliderRelay = relay;
		var view = root.AddComponent<EntityViewBehaviour_BlackHoleView>();
		view._usedByGhost = true;
		view.ImpactMarker = handler.ImpactMarker;
		view.PositionMarker = handler.PositionMarker;
		view.ColliderRelay = relay;
		return root;
	}

	/// <summary>A shield generator: its bubble (a trigger circle on the entity, on the Shield layer) stops the enemy's
	/// shots that cross it, and the generator takes their damage; units inside it shoot out.</summary>
	static GameObject Shield(string id)
	{
		GameObject root = Building(id, 1f);
		root.layer = LayerMask.NameToLayer("Shield");
		CircleCollider2D bubble = root.AddComponent<CircleCollider2D>();
		bubble.isTrigger = true;
		bubble.radius = 1.5f;
		root.AddComponent<EntityControlBehaviour_Shielding>();
		var view = root.AddComponent<EntityViewBehaviour_ShieldView>();
		view._usedByGhost = true;
		view.MeshRoot = Object("Mesh", root.transform);
		view.RangeIndicator = Object("RangeIndicator", root.transform);
		view.Animators = new List<Animator> { Animated(view.MeshRoot, "idle") };
		return root;
	}

	/// <summary>A unit whose aura gives its own units in range its data's two stat mods. Both go on the units' models:
	/// a card held over the aura enters it too, and a held card's weapons are not set up.</summary>
	static GameObject Warden(string id)
	{
		GameObject root = EntityPrefab(id, Kind.Unit, 0.6f, true);
		CircleCollider2D range = Sensor("AuraRange", root.transform);
		range.radius = 3f;
		var aura = root.AddComponent<EntityControlBehaviour_Aura>();
		Set(aura, "RangeCollider", range);
		aura.StatModTargetInfos = new List<StatModTargetIndexMapping>
		{
			new StatModTargetIndexMapping { StatModTarget = StatModTargetType.Model, StatModIndex = 0 },
			new StatModTargetIndexMapping { StatModTarget = StatModTargetType.Model, StatModIndex = 1 },
		};
		aura.AuraIndicators = new List<GameObject> { Object("AuraPlayer1", root.transform, false), Object("AuraPlayer2", root.transform, false) };
		return root;
	}

	/// <summary>A spell whose data's stat mod goes on its player once deployed; it fades over its lifetime.</summary>
	static GameObject EnergySurge(string id)
	{
		GameObject root = Bare(id, out EntityModel model);
		root.AddComponent<EntityControlBehaviour_DeployTime>();
		StatModsOnDeploy(root);
		root.AddComponent<EntityControlBehaviour_LooseHealth>();
		return root;
	}

	/// <summary>A building that gives its player energy from its drop on, for its lifetime.</summary>
	static GameObject EnergyMaker(string id)
	{
		GameObject root = Building(id, 1.2f);
		root.AddComponent<EntityControlBehaviour_CreateEnergy>();
		root.AddComponent<EntityViewBehaviour_EnergyCosts>();
		return root;
	}

	/// <summary>A building of the new kinds: it shows its deploy timer from its drop on.</summary>
	static GameObject Building(string id, float size, bool ranged = false, string tree = null, string projectile = EntityPrefabs.Bullet)
	{
		GameObject root = EntityPrefab(id, Kind.Building, size, ranged, tree, projectile);
		root.AddComponent<EntityViewBehaviour_DeployView>();
		return root;
	}

	/// <summary>The lane-following part of a unit swapped for another way of walking.</summary>
	static T Walks<T>(GameObject root) where T : EntityControlBehaviour_GoToWaypoint
	{
		UnityEngine.Object.DestroyImmediate(root.GetComponent<EntityControlBehaviour_FollowPath>());
		return root.AddComponent<T>();
	}

	/// <summary>Its range ring, shown while it is placed too.</summary>
	static void RangeViz(GameObject root)
	{
		var viz = root.AddComponent<EntityViewBehaviour_HasRangeViz>();
		viz._usedByGhost = true;
		viz.RangeIndicator = Object("RangeIndicator", root.transform);
	}

	/// <summary>Artillery on its own tree: it walks straight to the waypoint nearest its target and shells from afar,
	/// each shell striking a second after it is fired.</summary>
	static GameObject Artillery(string id)
	{
		GameObject root = EntityPrefab(id, Kind.Unit, 1f, true, "Artillery", DelayedStrike);
		Walks<EntityControlBehaviour_GoToWaypoint>(root);
		RangeViz(root);
		return root;
	}

	/// <summary>A lancer: its continuous beam grows stronger with each hit; it heads for the enemy's closest base
	/// building, lands (ground layer, held fast) to fire and hovers (air layer) to move; it flashes when hit.</summary>
	static GameObject Lancer(string id)
	{
		GameObject root = EntityPrefab(id, Kind.Unit, 0.6f, true, null, Laser);
		Walks<EntityControlBehaviour_GotoClosestBaseBuilding>(root);
		root.AddComponent<EntityControlBehaviour_ChangeLayerOnState>().LayerChangesPerState = new List<StateToLayerMapping>
		{
			new StateToLayerMapping { State = EntityActionState.Attacking, LayerName = "Ground" },
			new StateToLayerMapping { State = EntityActionState.Moving, LayerName = "Air" },
		};
		var weight = root.AddComponent<EntityControlBehaviour_GainWeightInState>();
		weight.StateToGainWeight = EntityActionState.Attacking;
		weight.StateToLooseWeight = EntityActionState.Moving;
		weight.WeightToGain = 10;
		root.AddComponent<EntityViewBehaviour_OnHealthChangeEffect>().FlashEffect = true;
		return root;
	}

	/// <summary>A rocket tower on its own tree: it unhides to fire missiles and hides again; its range ring shows
	/// while it is placed, its launcher opens on deploy.</summary>
	static GameObject RocketTower(string id)
	{
		GameObject root = Building(id, 1.2f, true, "RocketTower", EntityPrefabs.Missile);
		RangeViz(root);
		var opening = root.AddComponent<EntityViewBehaviour_AnimationOnEvent>();
		opening.AnimationEventTiming = EntityViewBehaviour_AnimationOnEvent.EventType.OnDeploy;
		opening.AnimatorOfAnimation = Animated(root.GetComponent<EntityModel>().Body, "closed");
		opening.AnimatorOfAnimation.AddState("open");
		opening.AnimatorOfAnimation.AddTransition("closed", "open", a => a.GetBool("Play"));
		return root;
	}

	/// <summary>A neutral building that is lost to the player who destroys it (EntityPrefab sets that up for ud_7_*).</summary>
	static GameObject NeutralBuilding(string id, string tree, string projectile)
	{
		return Building(id, 1.6f, true, tree, projectile);
	}

	/// <summary>The dark tower: its beam hits all along its line; it takes the side its linked buildings share.</summary>
	static GameObject DarkTower(string id)
	{
		GameObject root = NeutralBuilding(id, "TheDarkTower", Beam);
		// Its tree waits in RecoveringAfterSwitch after a change of side, also one its linked buildings make.
		root.AddComponent<EntityControlBehaviour_RecoverAfterPlayerSwitch>();
		root.AddComponent<EntityControlBehaviour_LinkedEntitiesHandler>().LinkedEntitiesAction = LinkedEntitiesActions.MatchPlayerSideWithLinkedEntities;
		root.GetComponent<EntityModel>().PlayerSideDependentEntities = new List<Entity>();
		return root;
	}

	/// <summary>A laser tower on the conquest laser tower's tree: it unhides to fire its beam.</summary>
	static GameObject LaserTower(string id)
	{
		return NeutralBuilding(id, "ConquestLaserTower", Laser);
	}

	/// <summary>The siege mech on the Mech tree, firing missiles; its treads' texture runs while it moves.</summary>
	static GameObject SiegeMech(string id)
	{
		GameObject root = EntityPrefab(id, Kind.Unit, 1.3f, true, "Mech", EntityPrefabs.Missile);
		var treads = root.AddComponent<EntityViewBehaviour_TextureMove>();
		treads.MoveCondition = MoveTextureCondition.OnEntityMove;
		treads.TargetRenderer = Object("Treads", root.GetComponent<EntityModel>().Body.transform).AddComponent<MeshRenderer>();
		treads.TargetRenderer.sharedMaterials = new[] { new Material() };
		treads.Speed = 1f;
		treads.OffsetY = 1f;
		return root;
	}
}
