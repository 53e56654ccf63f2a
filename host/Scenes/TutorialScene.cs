// TutorialScene, the menu between the tutorial missions: TutorialUIManager (on "TutorialElements", where the card
// and commander popups look for it) shows the map of the tutorial stage (campaign 0) and runs the phase for the
// missions finished so far. The map's Deck button opens the deck screen, built with its card info, card upgrade,
// commander info and commander select popups as IntroScene builds them; its Back button returns to the map, whose
// Start button starts the next tutorial mission (dimmed while a phase runs, highlighted once none does).
// Each phase's stages show one instructor line and wait for the button the code reports: the Deck button ("deck"),
// the phase's card opened in the card info ("unitCard", also when an upgrade of it is done) or put into a hand slot
// (each slot reports its index, OnTutorialCardPressed(int), after the deck screen has placed the card), or the
// commander select popup closed ("selectCommander"); the last stage ends at the next button reported.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

public static class TutorialScene
{
	public const string Name = "TutorialScene";

	/// <summary>A phase: its card (skipped once in the hand, with bEquipCheck; then upgraded) or its commander, and its stages
	/// as "line:button" (a StringTable key and the button that moves on from it; "+" marks a stage on the deck screen,
	/// which dims the Back button).</summary>
	struct Phase
	{
		public string CardID, CommanderID;
		public string[] Stages;
	}

	/// <summary>The phases by finished tutorial missions less one: after the first mission the won copies of ud_1_01
	/// (an arena 1 card outside the start hand, so the equip check lets the phase run) make it level 2, then it goes
	/// into the hand (upgraded first: in the hand its card opens from its slot, which reports it a second time);
	/// after the second, a look at the commander and the other commanders.</summary>
	static readonly Phase[] Phases =
	{
		new Phase { CardID = "ud_1_01", Stages = new[] { "tut_phase1_deck:deck", "tut_phase1_card:unitCard+", "tut_phase1_upgrade:unitCard+", "tut_phase1_hand:unitCard+", "tut_phase1_done:" } },
		new Phase { CommanderID = "cd_0_001", Stages = new[] { "tut_phase2_deck:deck", "tut_phase2_commander:selectCommander+", "tut_phase2_done:" } },
	};

	public static void Build()
	{
		Add<Camera>("Main Camera").tag = "MainCamera";
		IntroScene.Colors();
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

		GameObject menu = Object("MenuScreens", canvas, false);
		DeckScreenHandler deck = Add<DeckScreenHandler>("DeckScreen", menu.transform);
		CardInfoPopupHandler cardInfo = IntroScene.DeckScreen(canvas, deck);
		Set(cardInfo, "tutorialManager", manager);
		Wire(deck, 4);
		// The tutorial keeps the first deck: no deck select (its OK refreshes the menu's UIManager).
		deck.transform.Find("Decks").gameObject.SetActive(false);
		for (int i = 0; i < 8; i++)
		{
			int slot = i;
			deck.transform.Find("Hand/Card" + (i + 1)).GetComponent<Button>().onClick.AddListener(() => manager.OnTutorialCardPressed(slot));
		}
		Button back = Button("Back", menu.transform, () => { manager.GoToCampaignMap(); manager.OnTutorialButtonPressed("back"); }, "Back");
		CanvasGroup backGroup = back.gameObject.AddComponent<CanvasGroup>();
		// The way back to the mission is highlighted on the deck screen once no phase runs: checked as the deck
		// screen opens and as its popups close.
		TutorialButtonHighlightHandler highlight = back.gameObject.AddComponent<TutorialButtonHighlightHandler>();
		Set(highlight, "fightButtonHighlight", Object("Highlight", back.transform, false));
		foreach (string popup in new[] { "CardInfoPopup", "CardUpgradePopup", "CommanderInfoPopup", "SelectCommanderPopup" })
			canvas.Find(popup + "/Close").GetComponent<Button>().onClick.AddListener(() => highlight.ToggleHighlight(true));
		Button("Deck", map.transform, () =>
		{
			manager.GoToDeckScreen();
			manager.OnTutorialButtonPressed("deck");
			highlight.ToggleHighlight(true);
		}, "Deck");

		TutorialPhaseHandler[] phases = new TutorialPhaseHandler[Phases.Length];
		for (int i = 0; i < phases.Length; i++)
		{
			phases[i] = Add<TutorialPhaseHandler>("Phase" + (i + 1), canvas, false);
			phases[i].index = i;
			Set(phases[i], "cardID", Phases[i].CardID);
			Set(phases[i], "bEquipCheck", Phases[i].CardID != null);
			Set(phases[i], "commanderID", Phases[i].CommanderID);
			TutorialStageHandler[] stages = new TutorialStageHandler[Phases[i].Stages.Length];
			for (int s = 0; s < stages.Length; s++)
			{
				string[] stage = Phases[i].Stages[s].TrimEnd('+').Split(':');
				stages[s] = Add<TutorialStageHandler>("Stage" + (s + 1), phases[i].transform, false);
				stages[s].buttonID = stage[1];
				TutorialDialogueBoxHandler box = Add<TutorialDialogueBoxHandler>("DialogueBox", stages[s].transform);
				Set(box, "messageTF", Text("Message", box.transform));
				Set(stages[s], "textID", stage[0]);
				Set(stages[s], "textBox", box);
				if (Phases[i].Stages[s].EndsWith("+")) Set(stages[s], "buttonToAlpha", backGroup);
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
