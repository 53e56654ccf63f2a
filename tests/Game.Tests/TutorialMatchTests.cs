// Tests of the tutorial match: the first tutorial mission played in the host's TutorialMatch scene through the frame
// loop (its steps of TMA_* actions run by TutorialMatchController), then the rules the steps rest on.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Plays the tutorial match through the engine's frame loop. A mission is started through
/// GameManager as the game starts it, and frames run until the level is Running in the
/// TutorialMatch scene. ReadDialog and Tap pace the tutorial's dialog boxes: wait until a box has
/// typed out its localized message, then click it. DragCard plays a hand card onto one fixed world
/// point. Some tests swap the controller's Steps for ones built with Step and Action, so single
/// rules (waiting for a local card play, pausing under a dialog, ignoring drags while a box is
/// open) are checked apart from the shipped mission.
/// </summary>
[Collection("Engine")]
public class TutorialMatchTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets a reset engine, a new
    /// persistent-data folder under the temp path (the GUID keeps runs apart), the registered
    /// scenes and single-player mode before any match starts.
    /// </summary>
    public TutorialMatchTests()
    {
        Engine.Reset();
        Engine.PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tutorial-match-tests-" + Guid.NewGuid().ToString("N"));
        Scenes.RegisterAll();
        GameManager.IsSinglePlayer = true;
    }

    /// <summary>What the splash leaves for a new player (data loaded, a signed-in profile), then a tutorial mission
    /// (the first unless named) started as GameManager starts it and run until the match is under way.</summary>
    static Level StartFirstMission(string missionId = "m_00_001")
    {
        GameManager game = MatchTests.StartGame();
        // The mission's config is put on GameManager before the single-player start is called.
        game.CurrentMatchConfig = MatchConfig.GetMatchConfig(missionId, MatchType.SinglePlayer);
        game.StartSinglePlayerGame(0f, false);
        // Waits up to RunUntil's default 600 frames; the scene check then shows that this mission
        // loaded the tutorial match scene.
        Assert.True(RunUntil(() => Level.Instance != null && Level.Instance.CurrentGameState == GameState.Running));
        Assert.Equal(Scenes.TutorialMatch, SceneManager.GetActiveScene().name);
        return Level.Instance;
    }

    /// <summary>
    /// The condition is tested before every frame and once more after the loop, so a condition
    /// already true costs no frames. A false result means the frame budget ran out, and callers
    /// turn that into a failed assertion.
    /// </summary>
    static bool RunUntil(Func<bool> done, int frames = 600)
    {
        for (int i = 0; i < frames && !done(); i++)
            Engine.Frame();
        return done();
    }

    /// <summary>The open dialog box once its message is shown in full.</summary>
    static DialogBoxUIElementHandler ReadDialog(string key)
    {
        DialogBoxUIElementHandler box = null;
        // The lambda assigns box as a side effect, so the handler seen on the last check is the
        // one returned. Waiting for IsFinished matters because the message types in over several
        // frames, and an earlier comparison would see partial text.
        Assert.True(RunUntil(() => (box = UnityEngine.Object.FindObjectOfType<DialogBoxUIElementHandler>()) != null && box.IsFinished));
        // Comparing with the localized string for key makes a step that opened the wrong dialog
        // fail here, at the dialog that went wrong.
        Assert.Equal(StringUtility.GetLocalizedString(key), box.transform.Find("Message").GetComponent<Text>().text);
        return box;
    }

    static void Tap(Component box)
    {
        InputSimulator.Click(box.gameObject);
        // Two frames let the box and the controller react to the click before the caller checks
        // anything.
        Engine.RunFrames(2);
    }

    /// <summary>
    /// Walks the shipped first mission in order: welcome, drag with the card indicator, enemy, then
    /// the overlay message. At each dialog it checks that time is stopped while the box is open and
    /// runs again once the box is read.
    /// </summary>
    [Fact]
    public void FirstMissionGreetsPointsAtACardWaitsForItsDeployAndEndsWonOnTheWayToReturnFromMatch()
    {
        Level level = StartFirstMission();
        TutorialMatchController tutorial = UnityEngine.Object.FindObjectOfType<TutorialMatchController>();
        Assert.True(level.IsTutorialMatch);

        DialogBoxUIElementHandler welcome = ReadDialog("tut_01_welcome");
        Assert.Equal(0f, Time.timeScale);
        Assert.False(level.Player2.AI.Enabled);
        Tap(welcome);

        DialogBoxUIElementHandler drag = ReadDialog("tut_01_drag");
        IndicatorUIElement indicator = tutorial.GetActiveIndicatorWithId("cardIndicator");
        GameObject card = PlayerCardsHandler.Instance.CardHandlers[0].gameObject;
        // The card indicator sits exactly on the first card of the hand.
        Assert.Equal(card.transform.position, indicator.transform.position);
        Tap(drag);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(UnityEngine.Object.FindObjectOfType<DialogBoxUIElementHandler>());

        // The step after the drag waits until the card is played.
        Engine.RunFrames(30);
        // Thirty frames after the drag dialog the indicator is still active, so this step does not
        // move on with time alone.
        Assert.NotNull(tutorial.GetActiveIndicatorWithId("cardIndicator"));
        int enemyUnits = level.Player2.OwnedEntities.Count;
        // The drop point, world (-3, -6), lies below y -4, which is where the next check looks for
        // the new unit.
        InputSimulator.Drag(InputSimulator.ScreenPointOf(card), Camera.main.WorldToScreenPoint(new Vector3(-3f, -6f, 0f)), 6);

        DialogBoxUIElementHandler enemy = ReadDialog("tut_01_enemy");
        // A Player1 entity below y -4 that is not one of its bases can only be the deployed card's
        // unit.
        Assert.Contains(level.Player1.OwnedEntities, e => e.transform.position.y < -4f && !level.Player1.BaseEntitites.Contains(e));
        Assert.Null(tutorial.GetActiveIndicatorWithId("cardIndicator"));
        // Unity's == is true for a destroyed object. This checks that the indicator object itself
        // was destroyed, not only dropped from the controller.
        Assert.True(indicator == null);
        Assert.True(level.Player2.OwnedEntities.Count > enemyUnits);
        Assert.Equal(0f, Time.timeScale);
        Tap(enemy);
        Engine.RunFrames(2);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(level.Player2.AI.Enabled);
        Assert.Equal(StringUtility.GetLocalizedString("tut_01_destroy"), TutorialUIHandler.Instance.OverlayMessageHandler.TxtMsgContent.text);

        // The player's army reaches the enemy headquarters.
        Entity headquarters = level.Player2.MainBase;
        // Taking the headquarters' whole current health at once ends the match as a win without
        // playing it out.
        headquarters.Model.AdjustHealth(-headquarters.Model.CurrentHealth.AsFloat());
        Assert.True(RunUntil(() => level.CurrentGameState == GameState.Over));
        Assert.Equal(MatchResultType.Win, GameManager.Instance.LastMatchResult.Result);
        Engine.RunFrames(60);
        InputSimulator.Click(GameObject.Find("OK"));
        Engine.RunFrames(2);
        Assert.Equal("ReturnFromMatch", SceneManager.GetActiveScene().name);
    }

    /// <summary>The first mission's scene with other steps in the controller, run until the steps have begun.</summary>
    static Level StartFirstMissionWithSteps(params TutorialMatchController.NUFStep[] steps)
    {
        Level level = StartFirstMission();
        TutorialMatchController tutorial = UnityEngine.Object.FindObjectOfType<TutorialMatchController>();
        tutorial.Steps = new List<TutorialMatchController.NUFStep>(steps);
        // Returns once the enemy AI reads as disabled, within RunUntil's default budget.
        Assert.True(RunUntil(() => !level.Player2.AI.Enabled));
        return level;
    }

    static TutorialMatchController.NUFStep Step(string id, string waitFor, params TutorialMatchController.NUFAction[] actions)
    {
        // The actions array is copied into a new list, so later changes to the caller's array do
        // not reach the step.
        return new TutorialMatchController.NUFStep { Id = id, WaitFor = waitFor, Actions = new List<TutorialMatchController.NUFAction>(actions) };
    }

    static TutorialMatchController.NUFAction Action(string type, params object[] fields)
    {
        var serialized = new NUFStepSerializedFields();
        // String arguments become String elements; every other argument is converted to a float,
        // so 0 and 10 become 0f and 10f. Elements keep the argument order, and an argument
        // Convert.ToSingle cannot handle throws.
        foreach (object field in fields)
            serialized.Elements.Add(field is string ? new NUFStepSerializedFields.Element { String = (string)field } : new NUFStepSerializedFields.Element { Float = Convert.ToSingle(field) });
        return new TutorialMatchController.NUFAction { ActionType = type, Fields = serialized };
    }

    static void DragCard(int pos)
    {
        // Runs five frames after the drag, so any deploy has happened before the caller counts
        // entities.
        GameObject card = PlayerCardsHandler.Instance.CardHandlers[pos].gameObject;
        InputSimulator.Drag(InputSimulator.ScreenPointOf(card), Camera.main.WorldToScreenPoint(new Vector3(-3f, -6f, 0f)), 6);
        Engine.RunFrames(5);
    }

    [Fact]
    public void StepWaitingForACardPlayedIgnoresTheEnemysUnitsAndALockedCardAndGoesOnAtTheLocalPlayersDeploy()
    {
        // The intro step sets things up and jumps to "deployed", which waits for CardPlayed before
        // its pause. Time scale 1 therefore means the wait is still open, and 0 means it has
        // passed.
        Level level = StartFirstMissionWithSteps(
            Step("intro", null, Action("TMA_SetEnemyAIActivation", 0), Action("TMA_SetEnergyForPlayer", 0, 10),
                Action("TMA_SetLimitUsableCards", 1, 1, 0, 0, 0, 0), Action("TMA_GoToNUFStep", "deployed")),
            Step("deployed", "CardPlayed", Action("TMA_PauseMatch")));
        int entities = level.EntitiesInPlay.Count;

        level.AddEntitiesForPlayerAtPos("ud_1", PlayerSlot.Player2, new Vector3(-4f, 6f, 0f), 1);
        DragCard(1);
        // Neither the enemy unit added in code nor the drag of card 1 counts as the awaited card
        // play: the count grew by exactly 3 and the match still runs.
        Assert.Equal(entities + 3, level.EntitiesInPlay.Count);
        Assert.Equal(1f, Time.timeScale);

        DragCard(0);
        Assert.True(level.EntitiesInPlay.Count > entities + 3);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void PausedMatchStopsClockAndUnitsWhileTheDialogTypesOnAndRunsAgainOnceItIsRead()
    {
        // The intro step resumes the match only after its dialog action. A frozen clock while the
        // box is open shows that the dialog holds the rest of the step back.
        Level level = StartFirstMissionWithSteps(
            Step("intro", null, Action("TMA_SetEnemyAIActivation", 0), Action("TMA_CreateUnitForPlayer", -4, 6, 1, "ud_1"),
                Action("TMA_PauseMatch"), Action("TMA_ShowDialogBoxForNUFStep", "tut_01_welcome", 0, 0, 1), Action("TMA_ResumeMatch")));
        Entity unit = level.Player2.OwnedEntities.Find(e => e.EntityId == "ud_1");
        Vector3 position = unit.transform.position;
        float timeLeft = level.GameTimeLeft;

        DialogBoxUIElementHandler box = ReadDialog("tut_01_welcome");
        Engine.RunFrames(30);
        Assert.Equal(timeLeft, level.GameTimeLeft);
        Assert.Equal(position, unit.transform.position);

        Tap(box);
        Engine.RunFrames(30);
        // After the tap, the resume has run: the clock drops by more than 0.9 in 30 frames and the
        // enemy unit moves.
        Assert.True(level.GameTimeLeft < timeLeft - 0.9f);
        Assert.NotEqual(position, unit.transform.position);
    }

    [Fact]
    public void CardDraggedWhileADialogIsOpenIsNotDeployedAndTheStepStillWaits()
    {
        Level level = StartFirstMission();
        TutorialMatchController tutorial = UnityEngine.Object.FindObjectOfType<TutorialMatchController>();
        Tap(ReadDialog("tut_01_welcome"));
        DialogBoxUIElementHandler drag = ReadDialog("tut_01_drag");
        int units = level.Player1.OwnedEntities.Count;

        // A drag while the drag dialog is open deploys nothing and leaves that same box open.
        DragCard(0);
        Assert.Equal(units, level.Player1.OwnedEntities.Count);
        Assert.Same(drag, UnityEngine.Object.FindObjectOfType<DialogBoxUIElementHandler>());
        Tap(drag);
        Engine.RunFrames(30);
        // After the box is read, the indicator is still active, so the blocked drag did not
        // satisfy the step that waits for a card play.
        Assert.NotNull(tutorial.GetActiveIndicatorWithId("cardIndicator"));
    }

    [Theory]
    [InlineData("m_00_002", "tut_02_welcome tut_02_cycle | tut_02_enemy tut_02_zone")]
    [InlineData("m_00_003", "tut_03_welcome tut_03_hero | tut_03_fight")]
    public void LaterMissionsRunTheirOwnStepsToTheEnd(string missionId, string dialogs)
    {
        Level level = StartFirstMission(missionId);
        // Each space-separated key is read and tapped in turn.
        foreach (string key in dialogs.Split(' '))
        {
            // "|": the step that waits for a card played.
            if (key == "|") DragCard(0);
            else Tap(ReadDialog(key));
        }

        // The run counts as finished once an object named Retry exists. By then both missions have
        // switched the enemy AI on and show tut_01_destroy on the overlay.
        Assert.True(RunUntil(() => GameObject.Find("Retry") != null));
        Assert.True(level.Player2.AI.Enabled);
        Assert.Equal(StringUtility.GetLocalizedString("tut_01_destroy"), TutorialUIHandler.Instance.OverlayMessageHandler.TxtMsgContent.text);
        // Mission 2 is checked through its drop zones: Player1 may drop on DropZoneP2Left. Mission
        // 3 is checked through the hero unit, which is either playable or already on the field.
        if (missionId == "m_00_002")
            Assert.Contains(PlayerSlot.Player1, DropZoneHandler.Instance.DropZones.Find(z => z.name == "DropZoneP2Left").PlayersAllowedToDrop);
        else
            Assert.True(level.LocalPlayer.CanPlayHeroUnit || level.LocalPlayer.HasHeroUnitOnField);
    }
}
