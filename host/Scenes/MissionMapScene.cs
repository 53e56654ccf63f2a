// MissionMapScene, the campaign map after the tutorial: TutorialUIManager shows the map of campaign 1's first stage
// (CampaingMapUIHandler) on loading. Each map target shows one of its state objects (here a label in place of the
// art); the info panel names the current mission and starts it; a line of travelling markers (NextMissionLineHandler)
// runs from the last finished target to the current one. Back returns to the menu.
using System;
using System.Collections.Generic;
using UnityEngine;
using static SceneBuilder;

public static class MissionMapScene
{
	public const string Name = "MissionMapScene";

	const int TargetCount = 4;

	public static void Build()
	{
		Add<Camera>("Main Camera").tag = "MainCamera";

		GameObject map = Object("CampaignMap");
		CampaingMapUIHandler mapHandler = map.AddComponent<CampaingMapUIHandler>();
		Set(mapHandler, "arenaLevel", 1);
		Set(mapHandler, "difficulty", 1);
		List<CampaignMapTargetElement> targets = new List<CampaignMapTargetElement>();
		for (int i = 0; i < TargetCount; i++)
		{
			CampaignMapTargetElement target = Target("Target" + (i + 1), map.transform);
			target.transform.position = new Vector3(i * 4f, i * 3f, 0f);
			targets.Add(target);
		}
		Set(mapHandler, "missionTargets", targets);

		NextMissionLineHandler line = Add<NextMissionLineHandler>("NextMissionLine", map.transform);
		Engine.RegisterPrefab("Scene/NextMissionFx", () =>
		{
			GameObject fx = Object("NextMissionFx");
			Object("ArrowHead", fx.transform);
			return fx;
		});
		line.FxPrefab = Resources.Load<GameObject>("Scene/NextMissionFx");
		line.FxSpawnSpeed = 1f;
		line.TravelSpeed = 2f;
		line.ShapeHeightFactor = 1f;
		line.LineShape = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
		Set(mapHandler, "nextMissionLine", line);

		RectTransform canvas = Canvas("MapCanvas");
		MissionTargetInfoElement info = Add<MissionTargetInfoElement>("MissionInfo", canvas);
		GameObject infoRoot = Object("Info", info.transform, false);
		Set(info, "infoRoot", infoRoot);
		Set(info, "missionNameTF", Text("Name", infoRoot.transform));
		Button("Start", infoRoot.transform, info.OnStartMissionPressed, "Start");
		Set(mapHandler, "missionInfo", info);
		Button("Back", canvas, () => GameManager.Instance.GoToMainMenu(), "Back");

		TutorialUIManager manager = Add<TutorialUIManager>("MissionMapUI");
		Set(manager, "campaignMapElements", map);
		Set(manager, "menuScreenRoot", Object("MenuScreens", canvas, false));
		Set(manager, "mapHandler", mapHandler);
		Set(manager, "tutorialPhases", new TutorialPhaseHandler[0]);
	}

	/// <summary>A mission target on a campaign map: its selection sprite and one labelled object per activation state.</summary>
	public static CampaignMapTargetElement Target(string name, Transform parent)
	{
		CampaignMapTargetElement target = Add<CampaignMapTargetElement>(name, parent);
		target.SpriteSelected = Add<SpriteRenderer>("Selected", target.transform);
		target.ActivationMapping = new List<CampaignMapTargetElement.ActivationEffectMapping>();
		foreach (CampaignMapTargetElement.ActivationState state in Enum.GetValues(typeof(CampaignMapTargetElement.ActivationState)))
		{
			target.ActivationMapping.Add(new CampaignMapTargetElement.ActivationEffectMapping
			{
				ActivationState = state,
				Object = Text(state.ToString(), target.transform, state.ToString()).gameObject,
			});
		}
		return target;
	}
}
