// TutorialScene, the menu between the tutorial missions: TutorialUIManager (on "TutorialElements", where the card
// and commander popups look for it) shows the map of the tutorial stage (campaign 0) and runs the phase for the
// missions finished so far. Each phase's stages show one instructor line and wait for the named button: the map's
// Deck button ("deck") opens the deck screen, its Back button ("back") returns to the map. The map's Start button
// starts the next tutorial mission; it is dimmed while a phase runs and highlighted once none does.
using System.Collections.Generic;
using UnityEngine;
using static SceneBuilder;

public static class TutorialScene
{
	public const string Name = "TutorialScene";

	/// <summary>The phases by finished tutorial missions less one: each stage's line (a StringTable key) and the
	/// button that moves on from it.</summary>
	static readonly string[][] PhaseStages =
	{
		new[] { "tut_phase1_deck:deck", "tut_phase1_back:back" },
		new[] { "tut_phase2_deck:deck", "tut_phase2_back:back" },
	};

	public static void Build()
	{
		Add<Camera>("Main Camera").tag = "MainCamera";
		RectTransform canvas = Canvas("TutorialCanvas");
		// Inactive until its fields are set: its Awake picks and begins the phase.
		TutorialUIManager manager = Object("TutorialElements", canvas, false).AddComponent<TutorialUIManager>();

		GameObject map = Object("CampaignMap", canvas);
		CampaingMapUIHandler mapHandler = map.AddComponent<CampaingMapUIHandler>();
		List<CampaignMapTargetElement> targets = new List<CampaignMapTargetElement>();
		for (int i = 0; i < 3; i++)
		{
			targets.Add(MissionMapScene.Target("Target" + (i + 1), map.transform));
		}
		Set(mapHandler, "missionTargets", targets);
		Tutorial_MissionTargetInfoElement info = Add<Tutorial_MissionTargetInfoElement>("MissionInfo", map.transform);
		GameObject infoRoot = Object("Info", info.transform, false);
		Set(info, "infoRoot", infoRoot);
		Set(info, "missionNameTF", Text("Name", infoRoot.transform));
		CanvasGroup start = Button("Start", infoRoot.transform, info.OnStartMissionPressed, "Start").gameObject.AddComponent<CanvasGroup>();
		Set(info, "tutorialHighlight", Object("Highlight", start.transform, false));
		Set(mapHandler, "missionInfo", info);
		Button("Deck", map.transform, () => { manager.GoToDeckScreen(); manager.OnTutorialButtonPressed("deck"); }, "Deck");

		GameObject menu = Object("MenuScreens", canvas, false);
		DeckScreenHandler deck = Add<DeckScreenHandler>("DeckScreen", menu.transform);
		Wire(deck, 4);
		Button("Back", menu.transform, () => { manager.GoToCampaignMap(); manager.OnTutorialButtonPressed("back"); }, "Back");

		TutorialPhaseHandler[] phases = new TutorialPhaseHandler[PhaseStages.Length];
		for (int i = 0; i < phases.Length; i++)
		{
			phases[i] = Add<TutorialPhaseHandler>("Phase" + (i + 1), canvas, false);
			phases[i].index = i;
			TutorialStageHandler[] stages = new TutorialStageHandler[PhaseStages[i].Length];
			for (int s = 0; s < stages.Length; s++)
			{
				string[] stage = PhaseStages[i][s].Split(':');
				stages[s] = Add<TutorialStageHandler>("Stage" + (s + 1), phases[i].transform, false);
				stages[s].buttonID = stage[1];
				TutorialDialogueBoxHandler box = Add<TutorialDialogueBoxHandler>("DialogueBox", stages[s].transform);
				Set(box, "messageTF", Text("Message", box.transform));
				Set(stages[s], "textID", stage[0]);
				Set(stages[s], "textBox", box);
			}
			Set(phases[i], "stages", stages);
			Set(phases[i], "buttonsToGreyOut", new[] { start });
		}

		Set(manager, "campaignMapElements", map);
		Set(manager, "menuScreenRoot", menu);
		Set(manager, "deckScreen", deck);
		Set(manager, "tutorialPhases", phases);
		Set(manager, "mapHandler", mapHandler);
		manager.gameObject.SetActive(true);
	}
}
