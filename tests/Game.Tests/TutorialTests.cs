// Tests of the tutorial match flow: TutorialMatchController running the first commit's TMA_* actions, with the
// dialog boxes they show through DialogUIHandler.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Builds a minimal dialog UI by hand for each test. It has a GlobalAppData with two English
/// strings, a DialogBox prefab whose Message text is wired in, and a DialogUIHandler set up with
/// that prefab and a dark background. A bare TutorialMatchController is added beside them. Tests
/// fill the controller's Steps, set FirstStepId, and drive frames and OnPointerClick calls on the
/// open box. Results are read from the box's text, the dark background's active state and
/// Time.timeScale.
/// </summary>
[Collection("Engine")]
public class TutorialTests
{
    readonly DialogUIHandler dialogUI;
    readonly TutorialMatchController controller;

    public TutorialTests()
    {
        Engine.Reset();
        Engine.PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tutorial-tests-" + Guid.NewGuid().ToString("N"));
        GlobalAppData appData = new GameObject("GlobalAppData").AddComponent<GlobalAppData>();
        appData.stringDictionary["tut_hello"] = new StringTable { uniqueID = "tut_hello", en = "Hello commander" };
        appData.stringDictionary["tut_drag"] = new StringTable { uniqueID = "tut_drag", en = "Drag a card" };

        GameObject prefab = new GameObject("DialogBox");
        prefab.AddComponent<RectTransform>();
        DialogBoxUIElementHandler box = prefab.AddComponent<DialogBoxUIElementHandler>();
        Text message = new GameObject("Message").AddComponent<Text>();
        message.transform.SetParent(prefab.transform, false);
        // messageTF is non-public on DialogBoxElementBase, so reflection points the box at its
        // Message text. If the field is renamed, GetField returns null and SetValue throws.
        typeof(DialogBoxElementBase).GetField("messageTF", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(box, message);

        dialogUI = new GameObject("DialogUI").AddComponent<DialogUIHandler>();
        dialogUI.gameObject.AddComponent<RectTransform>();
        dialogUI.DarkBackground = new GameObject("DarkBackground");
        dialogUI.DialogBoxPrefab = prefab;
        // Setup is called only after DarkBackground and DialogBoxPrefab are assigned.
        dialogUI.Setup();

        controller = new GameObject("Tutorial").AddComponent<TutorialMatchController>();
    }

    static TutorialMatchController.NUFAction Action(string type, params object[] fields)
    {
        var serialized = new NUFStepSerializedFields();
        // Strings go into String elements and everything else into Float elements, kept in
        // argument order.
        foreach (object field in fields)
        {
            var element = new NUFStepSerializedFields.Element();
            if (field is string) element.String = (string)field;
            else element.Float = Convert.ToSingle(field);
            serialized.Elements.Add(element);
        }
        return new TutorialMatchController.NUFAction { ActionType = type, Fields = serialized };
    }

    void AddStep(string id, params TutorialMatchController.NUFAction[] actions)
    {
        controller.Steps.Add(new TutorialMatchController.NUFStep { Id = id, Actions = new List<TutorialMatchController.NUFAction>(actions) });
    }

    DialogBoxUIElementHandler OpenBox()
    {
        // The open box is found as a child of the dialog UI, so null means no box is open.
        return dialogUI.GetComponentInChildren<DialogBoxUIElementHandler>();
    }

    static string Message(DialogBoxUIElementHandler box)
    {
        return box.GetComponentInChildren<Text>().text;
    }

    [Fact]
    public void DialogStepWaitsUntilTheMessageIsReadThenGoesToTheNextStep()
    {
        AddStep("intro", Action("TMA_ShowDialogBoxForNUFStep", "tut_hello", 0, 0, 1), Action("TMA_GoToNUFStep", "pause"));
        AddStep("pause", Action("TMA_PauseMatch"));
        controller.FirstStepId = "intro";

        Engine.RunFrames(2);
        DialogBoxUIElementHandler box = OpenBox();
        Assert.True(dialogUI.DarkBackground.activeSelf);
        // Two frames after the step starts, the message is still typing, so the text is not yet
        // complete.
        Assert.NotEqual("Hello commander", Message(box));

        // The first tap only shows the whole text.
        box.OnPointerClick(null);
        Assert.Equal("Hello commander", Message(box));
        Engine.RunFrames(2);
        Assert.Equal(1f, Time.timeScale);

        box.OnPointerClick(null);
        Engine.RunFrames(2);
        Assert.False(dialogUI.DarkBackground.activeSelf);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void MessageAddedToTheOpenBoxShowsOnceTheFirstIsRead()
    {
        AddStep("intro", Action("TMA_ShowDialogBoxForNUFStep", "tut_hello", 0, 0, 0), Action("TMA_AddMsgToDialogBox", "tut_drag", 0, 0, 1),
            Action("TMA_PauseMatch"));
        controller.FirstStepId = "intro";

        // Two hundred frames let the first message type out fully, so the tap that follows reads
        // it.
        Engine.RunFrames(200);
        DialogBoxUIElementHandler box = OpenBox();
        Assert.Equal("Hello commander", Message(box));
        box.OnPointerClick(null);
        Engine.RunFrames(200);

        // The added message reuses the same open box and shows only after the first is read. The
        // pause waits until this second message is read as well.
        Assert.Same(box, OpenBox());
        Assert.Equal("Drag a card", Message(box));
        Assert.Equal(1f, Time.timeScale);

        box.OnPointerClick(null);
        Engine.RunFrames(2);
        Assert.False(dialogUI.DarkBackground.activeSelf);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void UnknownStepOrActionIsSkipped()
    {
        // The unknown action type and the jump to a step id that does not exist are passed over.
        // The third action still reaches the pause step within three frames, so time scale ends at
        // 0.
        AddStep("intro", Action("TMA_NoSuchAction"), Action("TMA_GoToNUFStep", "missing"), Action("TMA_GoToNUFStep", "pause"));
        AddStep("pause", Action("TMA_PauseMatch"));
        controller.FirstStepId = "intro";

        Engine.RunFrames(3);
        Assert.Equal(0f, Time.timeScale);
    }
}
