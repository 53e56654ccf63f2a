// The tutorial missions' match scene "TutorialMatch": the plain match (MatchScene) and the tutorial's part of it, the
// TutorialMatchController with the first mission's steps (TMA_* actions and their serialized fields), the UI spot it
// points at, the dialog box prefab that DialogUIHandler shows and the TutorialUIHandler's overlay message.
using System.Collections.Generic;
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
		dialogs.DarkBackground.SetActive(false);
		dialogs.DialogBoxPrefab = DialogBoxPrefab();

		TutorialUIHandler tutorialUI = Add<TutorialUIHandler>("TutorialUI", canvas);
		Wire(tutorialUI, 1);

		TutorialMatchController controller = Add<TutorialMatchController>("TutorialMatchController");
		controller.UISpots.Add(new TutorialMatchController.UISpotReference { Id = "Card0", RectTransform = (RectTransform)ui.PlayerCardsHandler.CardHandlers[0].transform });
		controller.FirstStepId = "intro";
		controller.Steps = FirstMissionSteps();
	}

	/// <summary>The first mission: the HUD hidden and the enemy AI off; a greeting over the paused match; the hand
	/// and energy shown, only the first card playable, an indicator on it and a dialog asking to drag it; then the
	/// match runs until the player has played the card, the enemy answers with a unit, a dialog explains it, and the
	/// match runs on with the enemy AI and the whole hand.</summary>
	static List<TutorialMatchController.NUFStep> FirstMissionSteps()
	{
		return new List<TutorialMatchController.NUFStep>
		{
			Step("intro", null,
				Action("TMA_SetEnemyAIActivation", 0),
				Action("TMA_SetPlayerUIElementVisibility", 0, 0, 0, 0, 0, 0, 0, 0),
				Action("TMA_PauseMatch"),
				Action("TMA_ShowDialogBoxForNUFStep", "tut_01_welcome", 0, 0, 1),
				Action("TMA_SetPlayerUIElementVisibility", 1, 1, 0, 0, 1, 0, 0, 0),
				Action("TMA_SetEnergyForPlayer", 0, 10),
				Action("TMA_SetLimitUsableCards", 1, 1, 0, 0, 0, 0),
				Action("TMA_ShowIndicatorAtPos", "Card0", "cardIndicator"),
				Action("TMA_ShowDialogBoxForNUFStep", "tut_01_drag", 0, 0, 1),
				Action("TMA_ResumeMatch"),
				Action("TMA_GoToNUFStep", "deployed")),
			Step("deployed", "CardPlayed",
				Action("TMA_RemoveIndicatorWithId", "cardIndicator"),
				Action("TMA_CreateUnitForPlayer", -4, 6, 1, "ud_1"),
				Action("TMA_PauseMatch"),
				Action("TMA_ShowDialogBoxForNUFStep", "tut_01_enemy", 0, 0, 1),
				Action("TMA_SetLimitUsableCards", 0, 0, 0, 0, 0, 0),
				Action("TMA_SetPlayerUIElementVisibility", 1, 1, 1, 1, 1, 0, 1, 0),
				Action("TMA_ResumeMatch"),
				Action("TMA_SetEnemyAIActivation", 1),
				Action("TMA_ShowOverlayMessage", "tut_01_destroy")),
		};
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
