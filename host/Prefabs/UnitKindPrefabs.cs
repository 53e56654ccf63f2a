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
		{ "ud_1_01", id => EntityPrefab(id, Kind.Unit, 0.5f, false) },
		{ "ud_1_07", Minion },
		{ "ud_2_01", Carrier },
		{ "ud_2_05", Barracks },
		{ "ud_1_08", id => EntityPrefab(id, Kind.Unit, 0.5f, true) },
		{ "ud_3_08", DropPods },
		{ "ud_3_07", DropMech },
		{ "ud_1_04", id => EntityPrefab(id, Kind.Unit, 1.3f, true, "Mech", EntityPrefabs.Missile) },
	};

	public static void RegisterAll()
	{
		foreach (var builder in Builders)
		{
			string id = builder.Key;
			Func<string, GameObject> build = builder.Value;
			Engine.RegisterPrefab("Units/" + id, () => build(id));
		}
	}

	/// <summary>An empty child at a local position, as the inspector's transforms are.</summary>
	static Transform Point(string name, Transform parent, float x, float y)
	{
		Transform point = Object(name, parent).transform;
		point.localPosition = new Vector3(x, y, 0f);
		return point;
	}

	/// <summary>An animator whose states run one after another (each `length` long, the last one stays); `finished`
	/// puts AnimatorFinished on the last state.</summary>
	static Animator Animated(GameObject go, float length, bool finished, params string[] states)
	{
		Animator animator = go.AddComponent<Animator>();
		for (int i = 0; i < states.Length; i++)
			animator.AddState(states[i], i < states.Length - 1 ? length : 0f, i < states.Length - 1 ? states[i + 1] : null);
		if (finished)
			animator.AddBehaviour(new AnimatorFinished(), states[states.Length - 1]);
		return animator;
	}

	/// <summary>The stat mods of the unit's data row go on it when it has deployed (a ticking spawn or produce stat).</summary>
	static void StatModsOnDeploy(GameObject root)
	{
		root.AddComponent<EntityControlBehaviour_AddStatMod>().AddType = AddType.OnDeploymentFinished;
	}

	/// <summary>A building that spawns its data's spawn unit on deploy and at each tick of its SpawnUnit stat.</summary>
	static GameObject Barracks(string id)
	{
		GameObject root = EntityPrefab(id, Kind.Building, 1.4f, false);
		var spawn = root.AddComponent<EntityControlBehaviour_SpawnUnits>();
		spawn.SpawnTriggerType = SpawnTriggerType.OnSpawnInterval;
		spawn.spawnUnitPosition = Point("SpawnPoint", root.transform, 0f, 1.2f);
		StatModsOnDeploy(root);
		var view = root.AddComponent<EntityViewBehaviour_SpawnView>();
		view.SpawnViewType = SpawnViewType.Animation;
		view.SpawnAnimator = Animated(root.GetComponent<EntityModel>().Body, 0.5f, false, "idle");
		view.SpawnAnimator.AddState("spawn", 0.5f, "idle");
		return root;
	}

	/// <summary>A carrier: its hangar fills at each ProduceUnit tick up to its data's maxMinions; its ExitMinion weapon
	/// launches one drone a shot while an enemy is in range; the swarm follows the target.</summary>
	static GameObject Carrier(string id)
	{
		GameObject root = EntityPrefab(id, Kind.Building, 1.6f, false);
		var control = root.AddComponent<EntityControlBehaviour_MinionControl>();
		control.SpawnOnDeploy = false;
		control.SpawnTriggerType = SpawnTriggerType.OnAnimationEvent;
		control.spawnUnitPosition = Point("HangarDoor", root.transform, 0f, 1f);
		control.MinionsInPlay = new List<Entity>();
		GameObject swarm = Object("Swarm", root.transform);
		Animated(swarm, 0f, false, "idle");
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
			Animator animator = Animated(pod, 0.8f, false, "fall", "landed");
			animator.AddEvent("fall", 0.7f, "spawnTrooper");
			DropPodEventReceiver receiver = pod.AddComponent<DropPodEventReceiver>();
			receiver.Handler = handler;
			receiver.DropPodIndex = i;
			handler.DropPodGos.Add(pod);
			view.DropPodMainAnimtors.Add(animator);
		}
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
}
