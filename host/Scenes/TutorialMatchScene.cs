// The tutorial missions' match scene "TutorialMatch": the plain match (MatchScene) and the tutorial's part of it, the
// TutorialMatchController with the steps of the mission being played (TMA_* actions and their serialized fields),
// the UI spot, animator and objects they point at, the dialog box prefab that DialogUIHandler shows over its dark
// background (which takes the taps and drags meant for the HUD below it) and the TutorialUIHandler's overlay message.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

public static class TutorialMatchScene
{
	/// <summary>Adds the tutorial's objects to the match scene that MatchScene.Build made.</summary>
	public static void Build()
	{
		Level level = UnityEngine.Object.FindObjectOfType<Level>();
		level.IsTutorialMatch = true;

		IngameUI ui = UnityEngine.Object.FindObjectOfType<IngameUI>();
		Transform canvas = ui.transform;
		DialogUIHandler dialogs = UnityEngine.Object.FindObjectOfType<DialogUIHandler>();
		// The dialogs lie over the whole HUD; their dark background is an image over the screen.
		Stretch(dialogs.gameObject, Vector2.zero, Vector2.one).SetAsLastSibling();
		Stretch(dialogs.DarkBackground, Vector2.zero, Vector2.one).gameObject.AddComponent<Image>();
		dialogs.DarkBackground.SetActive(false);
		dialogs.DialogBoxPrefab = DialogBoxPrefab();

		// The drop zones' handler on the map that holds them, through which TMA_GiveDropZoneToPlayer opens one.
		UnityEngine.Object.FindObjectOfType<DropZone>().transform.parent.gameObject.AddComponent<DropZoneHandler>();

		TutorialUIHandler tutorialUI = Add<TutorialUIHandler>("TutorialUI", canvas);
		Wire(tutorialUI, 1);

		TutorialMatchController controller = Add<TutorialMatchController>("TutorialMatchController");
		controller.UISpots.Add(new TutorialMatchController.UISpotReference { Id = "Card0", RectTransform = (RectTransform)ui.PlayerCardsHandler.CardHandlers[0].transform });
		controller.FirstStepId = "intro";
		string mission = GameManager.Instance.CurrentMatchConfig.MissionId;
		controller.Steps = mission == "m_00_002" ? SecondMissionSteps() : mission == "m_00_003" ? ThirdMissionSteps(controller, ui) : FirstMissionSteps();
		if (mission != "m_00_001") RetryButton(controller, tutorialUI.transform);
	}

	/// <summary>The Retry button of the later missions' tutorial overlay, shown by their last step: it queues the
	/// step that restarts the mission.</summary>
	static void RetryButton(TutorialMatchController controller, Transform parent)
	{
		Button retry = Button("Retry", parent, () => controller.QueueNUFStep("restart"), "Retry");
		retry.gameObject.SetActive(false);
		controller.ReferencedGameObjects.Add(new TutorialMatchController.GameObjectReference { Id = "retry", GameObject = retry.gameObject });
	}

	/// <summary>The first mission: the HUD hidden and the enemy AI off; a greeting over the paused match; the hand
	/// and energy shown, only the first card playable, an indicator on it and a dialog asking to drag it; then the
	/// match runs until the player has played the card, the enemy answers with a unit, a dialog explains it, and the
	/// match runs on with the enemy AI and the whole hand.</summary>
	static List<TutorialMatchController.NUFStep> FirstMissionSteps()
	{
		return new List<TutorialMatchController.NUFStep>
		{
			Step("intro", null, Greeting("tut_01_welcome",
				Action("TMA_SetEnergyForPlayer", 0, 10),
				Action("TMA_SetLimitUsableCards", 1, 1, 0, 0, 0, 0),
				Action("TMA_ShowIndicatorAtPos", "Card0", "cardIndicator"),
				Action("TMA_ShowDialogBoxForNUFStep", "tut_01_drag", 0, 0, 1),
				Action("TMA_ResumeMatch"),
				Action("TMA_GoToNUFStep", "deployed"))),
			Step("deployed", "CardPlayed", Battle(false,
				Action("TMA_RemoveIndicatorWithId", "cardIndicator"),
				Action("TMA_CreateUnitForPlayer", -4, 6, 1, "ud_1"),
				Action("TMA_PauseMatch"),
				Action("TMA_ShowDialogBoxForNUFStep", "tut_01_enemy", 0, 0, 1),
				Action("TMA_SetLimitUsableCards", 0, 0, 0, 0, 0, 0))),
		};
	}

	/// <summary>The second mission: the enemy's base shielded (out of reach on the Hidden layer) and its AI off; a
	/// greeting and a line on the deck cycle in one dialog over the paused match; the hand set to a known cycle, full
	/// energy and an indicator on the first card. Once a card is played: the indicator gone, the shield down (the
	/// base's objects back on the Building layer), the AI on, saving energy for a 4-energy card; the enemy's left
	/// half of the map opened to the player; the whole HUD, the overlay message and the Retry button.</summary>
	static List<TutorialMatchController.NUFStep> SecondMissionSteps()
	{
		return new List<TutorialMatchController.NUFStep>
		{
			Step("intro", null,
				Action("TMA_SetEnemyAIActivation", 0),
				Action("TMA_SetPlayerUIElementVisibility", 0, 0, 0, 0, 0, 0, 0, 0),
				Action("TMA_SetTaggedObjectLayer", "Untagged", "Hidden", 1),
				Action("TMA_PauseMatch"),
				Action("TMA_ShowDialogBoxForNUFStep", "tut_02_welcome", 0, 0, 0),
				Action("TMA_AddMsgToDialogBox", "tut_02_cycle", 0, 0, 1),
				Action("TMA_SetPlayerDeckCycle", "ud_2", "ud_1", "ud_3", "ud_4", "ud_5", "ud_6", "ud_7", "ud_8"),
				Action("TMA_SetPlayerUIElementVisibility", 1, 1, 0, 0, 1, 0, 0, 0),
				Action("TMA_SetEnergyForPlayer", 0, 10),
				Action("TMA_ShowIndicatorAtPos", "Card0", "cardIndicator"),
				Action("TMA_ResumeMatch"),
				Action("TMA_GoToNUFStep", "played")),
			Step("played", "CardPlayed", Battle(true,
				Action("TMA_HideAllIndicators"),
				Action("TMA_SetTaggedObjectLayer", "Untagged", "Building", 1),
				Action("TMA_SetAICardEnergyTarget", 4),
				Action("TMA_PauseMatch"),
				Action("TMA_ShowDialogBoxForNUFStep", "tut_02_enemy", 0, 0, 1),
				Action("TMA_GiveDropZoneToPlayer", "DropZoneP2Left"),
				Action("TMA_ShowDialogBoxForNUFStep", "tut_02_zone", 0, 0, 1))),
			Step("restart", null, Action("TMA_RestartMatch")),
		};
	}

	/// <summary>The third mission, which unlocks the commander cd_0_001 and its hero: the enemy AI off, a greeting
	/// over the paused match, the HUD with the hero display; the hero energy filled, the hero display's highlight shown
	/// and its animation played, a dialog asking to call the hero. Once the hero (or a card) is played: the highlight
	/// off, a last line, the AI on, the whole HUD, the overlay message and the Retry button.</summary>
	static List<TutorialMatchController.NUFStep> ThirdMissionSteps(TutorialMatchController controller, IngameUI ui)
	{
		Transform hero = ui.PlayerCommanderDisplayHandler.transform;
		Animator pulse = Add<Animator>("HeroPulse", hero);
		pulse.AddState("Idle");
		pulse.AddState("Pulse");
		pulse.AddTransition("Idle", "Pulse", "Play");
		pulse.AddTransition("Pulse", "Idle", "Stop");
		controller.Animators.Add(new TutorialMatchController.AnimatorReference { Id = "heroPulse", Animator = pulse });
		controller.ReferencedGameObjects.Add(new TutorialMatchController.GameObjectReference { Id = "heroHighlight", GameObject = Object("HeroHighlight", hero, false) });
		return new List<TutorialMatchController.NUFStep>
		{
			Step("intro", null, Greeting("tut_03_welcome",
				Action("TMA_GiveHeroEnergy", 100),
				Action("TMA_SetGameObjectActiveState", "heroHighlight", 1),
				Action("TMA_PlayAnimation", "heroPulse"),
				Action("TMA_ShowDialogBoxForNUFStep", "tut_03_hero", 0, 0, 1),
				Action("TMA_ResumeMatch"),
				Action("TMA_GoToNUFStep", "deployed"))),
			Step("deployed", "CardPlayed", Battle(true,
				Action("TMA_SetGameObjectActiveState", "heroHighlight", 0),
				Action("TMA_PauseMatch"),
				Action("TMA_ShowDialogBoxForNUFStep", "tut_03_fight", 0, 0, 1))),
			Step("restart", null, Action("TMA_RestartMatch")),
		};
	}

	/// <summary>A mission's opening: the enemy AI off and the HUD hidden, the greeting over the paused match, the hand
	/// and energy shown; then the given actions.</summary>
	static TutorialMatchController.NUFAction[] Greeting(string welcome, params TutorialMatchController.NUFAction[] then)
	{
		return new[]
		{
			Action("TMA_SetEnemyAIActivation", 0),
			Action("TMA_SetPlayerUIElementVisibility", 0, 0, 0, 0, 0, 0, 0, 0),
			Action("TMA_PauseMatch"),
			Action("TMA_ShowDialogBoxForNUFStep", welcome, 0, 0, 1),
			Action("TMA_SetPlayerUIElementVisibility", 1, 1, 0, 0, 1, 0, 0, 0),
		}.Concat(then).ToArray();
	}

	/// <summary>A mission's last step: the given actions, then the whole HUD, the match running on with the enemy AI
	/// and the overlay message asking for the enemy headquarters; with retry, the Retry button shown.</summary>
	static TutorialMatchController.NUFAction[] Battle(bool retry, params TutorialMatchController.NUFAction[] before)
	{
		return before.Concat(new[]
		{
			Action("TMA_SetPlayerUIElementVisibility", 1, 1, 1, 1, 1, 0, 1, 0),
			Action("TMA_ResumeMatch"),
			Action("TMA_SetEnemyAIActivation", 1),
			Action("TMA_ShowOverlayMessage", "tut_01_destroy"),
		}).Concat(retry ? new[] { Action("TMA_SetGameObjectActiveState", "retry", 1) } : new TutorialMatchController.NUFAction[0]).ToArray();
	}

	static TutorialMatchController.NUFStep Step(string id, string waitFor, params TutorialMatchController.NUFAction[] actions)
	{
		return new TutorialMatchController.NUFStep { Id = id, WaitFor = waitFor, Actions = new List<TutorialMatchController.NUFAction>(actions) };
	}

	/// <summary>An action with its serialized fields in order: numbers (ints, bools as 0/1) and texts.</summary>
	static TutorialMatchController.NUFAction Action(string type, params object[] fields)
	{
		NUFStepSerializedFields serialized = new NUFStepSerializedFields();
		foreach (object field in fields)
		{
			NUFStepSerializedFields.Element element = new NUFStepSerializedFields.Element();
			if (field is string) element.String = (string)field;
			else element.Float = System.Convert.ToSingle(field);
			serialized.Elements.Add(element);
		}
		return new TutorialMatchController.NUFAction { ActionType = type, Fields = serialized };
	}

	/// <summary>The dialog box: the instructor's message and the tap-to-continue line; a tap anywhere on it goes on.</summary>
	static GameObject DialogBoxPrefab()
	{
		const string path = "UI/TutorialDialogBox";
		Engine.RegisterPrefab(path, () =>
		{
			GameObject box = new GameObject("DialogBox", typeof(RectTransform));
			box.AddComponent<Image>();
			DialogBoxUIElementHandler handler = box.AddComponent<DialogBoxUIElementHandler>();
			Set(handler, "messageTF", Text("Message", box.transform));
			Set(handler, "tapToContinueTF", Text("TapToContinue", box.transform));
			return box;
		});
		return Resources.Load<GameObject>(path);
	}
}
