// Tests of the game's UI scripts as the UI, input and camera stand-ins run them, driven through the
// host's typed lines (click, drag, type, show).
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Builds small UI hierarchies under a Canvas in code and drives them through Commands.Run, the
/// host's typed-line interpreter. Its console output is captured so a test can inspect what "show"
/// prints. Ui&lt;T&gt; makes a RectTransform object of a given size and anchored position and adds
/// the component. Set writes fields the scripts would otherwise get from their scenes, by
/// reflection. The screen coordinates in typed lines, and the worked numbers in the tests, assume a
/// 1080 x 1920 screen. The engine is reset for each test.
/// </summary>
[Collection("Engine")]
public class UiTests
{
    public UiTests() { Engine.Reset(); }

    static RectTransform Canvas()
    {
        var go = new GameObject("Canvas", typeof(RectTransform));
        go.AddComponent<Canvas>();
        return (RectTransform)go.transform;
    }

    /// <summary>
    /// A null parent leaves the object at the root, which the prefab builder in the close-button
    /// test relies on.
    /// </summary>
    static T Ui<T>(string name, Transform parent, Vector2 pos, Vector2 size) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        var rt = (RectTransform)go.transform;
        rt.SetParent(parent, false);
        rt.sizeDelta = size;
        rt.anchoredPosition = pos;
        return go.AddComponent<T>();
    }

    static string Run(string line)
    {
        // Console.Out is swapped for a StringWriter only while the line runs and is restored in
        // finally, even when the assertion fails.
        var old = Console.Out;
        var sw = new StringWriter();
        Console.SetOut(sw);
        try { Assert.True(Commands.Run(line)); }
        finally { Console.SetOut(old); }
        return sw.ToString();
    }

    static void Set(object target, string field, object value)
    {
        // Matches instance fields whether public or not, on the object's runtime type. A wrong
        // name makes GetField return null and SetValue throw.
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
            .SetValue(target, value);
    }

    [Fact]
    public void DragAlongTheSwarmSliderScalesTheSwarm()
    {
        var canvas = Canvas();
        var bar = Ui<Slider>("ScaleSlider", canvas, Vector2.zero, new Vector2(400f, 40f));
        bar.minValue = 0.5f;
        bar.maxValue = 1.5f;
        var root = new GameObject("Swarm");
        var manager = new GameObject("Manager").AddComponent<welvavel_swarm_manager>();
        // swarmRoot is the transform whose scale the slider drives.
        Set(manager, "swarmRoot", root.transform);
        var handler = new GameObject("SliderHandler").AddComponent<slider>();
        handler.theSlider = bar;
        handler.sm = manager;
        Engine.Frame();

        // The 1080-wide screen puts the 400-wide slider at x 340..740: 590 is 62.5% along.
        Run("drag 345 960 590 960");

        // 0.5 + 0.625 x (1.5 - 0.5) = 1.125, and the handler has passed the same value to the
        // swarm root's x scale.
        Assert.Equal(1.125f, bar.value, 3);
        Assert.Equal(1.125f, root.transform.localScale.x, 3);
        // The drag ends with the mouse button released.
        Assert.False(Input.GetMouseButton(0));
    }

    [Fact]
    public void FillBarShowsTheShareOfTheMaximumAndStopsAtFull()
    {
        var canvas = Canvas();
        var bar = Ui<Slider>("Fill", canvas, Vector2.zero, new Vector2(200f, 20f));
        var fill = Ui<FillBar>("HP", canvas, Vector2.zero, new Vector2(200f, 20f));
        Set(fill, "fillbar", bar);
        fill.MaxValue = 1000f;

        fill.CurrentValue = 250f;
        fill.UpdateFill();
        // 250 of a 1000 maximum is 0.25.
        Assert.Equal(0.25f, bar.value);

        fill.CurrentValue = 1500f;
        fill.UpdateFill();
        // 1500 of 1000 would be 1.5, but the bar stops at 1.
        Assert.Equal(1f, bar.value);
    }

    [Fact]
    public void ClickOnAButtonRunsItsListenerOnlyWhileInteractable()
    {
        var canvas = Canvas();
        var group = Ui<CanvasGroup>("Menu", canvas, Vector2.zero, new Vector2(600f, 600f));
        var button = Ui<Button>("ShowIcon", group.transform, Vector2.zero, new Vector2(200f, 80f));
        var toggle = Ui<ToggleGameObject>("Icons", group.transform, Vector2.zero, new Vector2(10f, 10f));
        var on = new GameObject("On");
        var off = new GameObject("Off");
        Set(toggle, "activeIcon", on);
        Set(toggle, "inactiveIcon", off);
        // The listener switches the icons on; turning them off in code later lets a second click
        // show whether it ran.
        button.onClick.AddListener(() => toggle.Initialise(true));

        // The first click uses the button's full path.
        Run("click Canvas/Menu/ShowIcon");
        Assert.True(on.activeSelf);
        Assert.False(off.activeSelf);

        toggle.Initialise(false);
        // The parent CanvasGroup turning non-interactable is enough to block the button.
        group.interactable = false;
        Assert.Contains("button Canvas/Menu/ShowIcon [not interactable]", Run("show"));
        // The click by short name reaches the button but runs nothing, so the icon stays off.
        Run("click ShowIcon");
        Assert.False(on.activeSelf);
    }

    [Fact]
    public void UiElementFollowsAWorldObjectThroughTheCamera()
    {
        var cam = new GameObject("Main Camera").AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.orthographic = true;
        cam.orthographicSize = 10f;
        cam.transform.position = new Vector3(0f, 0f, -10f);
        var canvas = Canvas();
        var layer = Ui<Image>("Layer", canvas, Vector2.zero, new Vector2(1080f, 1920f));
        var marker = Ui<Image>("Marker", layer.transform, Vector2.zero, new Vector2(10f, 10f));
        var unit = new GameObject("Unit");
        // The view is 11.25 x 20 units around the camera: y 5 is three quarters up, x -2.8125 a quarter of the way across.
        unit.transform.position = new Vector3(-2.8125f, 5f, 0f);

        var mapper = new UIElementToWorldPosMapper();
        mapper.Setup(unit, marker.gameObject, Camera.main, new Vector2(1f, 2f));
        mapper.UpdatePosition();

        // 0.25 x 1080 + 1 = 271 and 0.75 x 1920 + 2 = 1442: the offset (1, 2) given to Setup is
        // added on each axis.
        Assert.Equal(0.25f * 1080f + 1f, marker.rectTransform.anchoredPosition.x, 2);
        Assert.Equal(0.75f * 1920f + 2f, marker.rectTransform.anchoredPosition.y, 2);
    }

    [Fact]
    public void TapOnTheCloseButtonOfAClonedPrefabCallsTheClonesHandler()
    {
        var canvas = Canvas();
        Engine.RegisterPrefab("UI/Blocker", () =>
        {
            var blocker = Ui<RaycastBlockerHandler>("Blocker", null, Vector2.zero, new Vector2(1080f, 1920f));
            var rect = (RectTransform)blocker.transform;
            // Anchored at the lower-left corner with position (540, 960), the 1080 x 1920 blocker
            // covers the whole screen.
            rect.anchorMin = rect.anchorMax = Vector2.zero;
            rect.anchoredPosition = new Vector2(540f, 960f);
            var close = Ui<Button>("Close", blocker.transform, new Vector2(-50f, -50f), new Vector2(100f, 100f));
            var closeRect = (RectTransform)close.transform;
            // The close button is anchored at the top-right corner and sits 50 in from each edge.
            // Being 100 x 100, it spans x 980..1080 and y 1820..1920, so (1030, 1870) is its
            // centre.
            closeRect.anchorMin = closeRect.anchorMax = Vector2.one;
            close.onClick.AddListener(blocker.Hide);
            return blocker.gameObject;
        });
        // The copy loaded through Resources and placed under the canvas is the one the tap must
        // close.
        var copy = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/Blocker"), canvas, false);

        // A tap on the top-right corner of the screen, where the copy's close button sits.
        Run("drag 1030 1870 1030 1870");

        Assert.False(copy.activeSelf);
    }

    [Fact]
    public void RectSizeFitterGrowsWithItsListButNotBelowItsMinimum()
    {
        var canvas = Canvas();
        var list = Ui<VerticalLayoutGroup>("List", canvas, Vector2.zero, new Vector2(300f, 10f));
        list.spacing = 10f;
        list.padding = new RectOffset(0, 0, 5, 5);
        var fitter = list.gameObject.AddComponent<RectSizeFitter>();
        fitter.ControlledAxis = ControlledAxis.Vertical;
        fitter.MinSize = 100f;
        var rows = new GameObject[3];
        for (int i = 0; i < 3; i++) rows[i] = Ui<Image>("Row" + i, list.transform, Vector2.zero, new Vector2(300f, 50f)).gameObject;
        Engine.Frame();

        var rect = (RectTransform)list.transform;
        // 5 + 3 x 50 + 2 x 10 + 5 = 180.
        Assert.Equal(180f, rect.rect.height, 3);
        // Rows stack down from the top edge: the third one's centre is 5 + 2 * 60 + 25 below it.
        Assert.Equal(-150f, ((RectTransform)rows[2].transform).anchoredPosition.y, 3);

        rows[1].SetActive(false);
        rows[2].SetActive(false);
        Engine.Frame();
        // With one row left the list would be 5 + 50 + 5 = 60, so the minimum of 100 applies.
        Assert.Equal(100f, rect.rect.height, 3);
    }

    [Fact]
    public void NameEntryRefusesANameWithSymbolsAndEmptiesTheField()
    {
        var canvas = Canvas();
        var popup = Ui<EnterNamePopup>("EnterName", canvas, Vector2.zero, new Vector2(800f, 600f));
        var input = Ui<InputField>("NameInput", popup.transform, new Vector2(0f, 100f), new Vector2(600f, 80f));
        input.textComponent = Ui<Text>("Text", input.transform, Vector2.zero, new Vector2(600f, 80f));
        var confirm = Ui<Button>("Confirm", popup.transform, new Vector2(0f, -100f), new Vector2(300f, 80f));
        Set(popup, "input", input);
        Set(popup, "nameConfirmButton", confirm);
        // The popup's listeners are wired here: ending the edit calls OnEditComplete, and Confirm
        // calls SetPlayerName.
        input.onEndEdit.AddListener(text => popup.OnEditComplete());
        confirm.onClick.AddListener(popup.SetPlayerName);

        Run("type NameInput Bad-Name!");
        // Before confirming, the field shows the typed name with its symbols.
        Assert.Contains("text Canvas/EnterName/NameInput/Text: \"Bad-Name!\"", Run("show"));
        Run("click Confirm");

        // After the refusal both the field's text and its shown text are empty, and Confirm stays
        // usable for another try.
        Assert.Equal("", input.text);
        Assert.Equal("", input.textComponent.text);
        Assert.True(confirm.interactable);
    }

    // The menu: five screens 1000 units apart in a container that a swipe slides (nav index -2..2).
    static MenuScreenScrollManager Menu(out CanvasGroup[] groups)
    {
        var canvas = Canvas();
        var uiObject = new GameObject("UIManager");
        // A component added to an inactive object does not run Awake until the object is
        // activated. This lets loadingOverlay be set and the component disabled before UIManager
        // starts.
        uiObject.SetActive(false);
        var ui = uiObject.AddComponent<UIManager>();
        Set(ui, "loadingOverlay", new GameObject("Overlay"));
        ui.enabled = false;
        uiObject.SetActive(true);

        var container = Ui<MenuScreenScrollManager>("Screens", canvas, Vector2.zero, new Vector2(1080f, 1920f));
        var screens = new ScreenHandlerBase[5];
        groups = new CanvasGroup[5];
        for (int i = 0; i < 5; i++)
        {
            // Screen i sits at x (i - 2) x 1000 with index i - 2, so screen n is in view when the
            // container is at x -1000 n.
            screens[i] = Ui<ScreenHandlerBase>("Screen" + (i - 2), container.transform, new Vector2((i - 2) * 1000f, 0f), new Vector2(1080f, 1920f));
            Set(screens[i], "index", i - 2);
            groups[i] = screens[i].gameObject.AddComponent<CanvasGroup>();
            screens[i].gameObject.AddComponent<Image>();
        }
        Set(ui, "screens", screens);
        Set(container, "screens", screens);
        Set(container, "footerButtons", new FooterButtonHandler[0]);
        // Tangents of 1 at both keys make the slide curve the straight line from 0 to 1.
        Set(container, "screenAnimCurve", new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f)));
        container.Setup();
        Engine.Frame();
        return container;
    }

    [Fact]
    public void LongSwipeSlidesTheMenuToTheNeighbourScreenAndShortOneSnapsBack()
    {
        CanvasGroup[] groups;
        var menu = Menu(out groups);

        // A 600-px swipe to the left is over 30% of 1080 (324 px), so the menu moves to screen 1
        // at x -1000. Only that screen's group, the fourth, is left visible.
        Run("drag 900 960 300 960");
        Engine.RunFrames(20);
        Assert.Equal(1, UIManager.instance.currentActiveScreen);
        Assert.Equal(-1000f, menu.transform.localPosition.x, 2);
        Assert.Equal(new[] { 0f, 0f, 0f, 1f, 0f }, Array.ConvertAll(groups, g => g.alpha));

        // Under 30% of the 1080-px width: back to where it was.
        Run("drag 300 960 500 960");
        Engine.RunFrames(20);
        Assert.Equal(1, UIManager.instance.currentActiveScreen);
        Assert.Equal(-1000f, menu.transform.localPosition.x, 2);

        // A 600-px swipe to the right goes back to screen 0 at x 0.
        Run("drag 200 960 800 960");
        Engine.RunFrames(20);
        Assert.Equal(0, UIManager.instance.currentActiveScreen);
        Assert.Equal(0f, menu.transform.localPosition.x, 2);
    }

    [Fact]
    public void FriendlyBattleModeIsPickedFromTheDropdownList()
    {
        var appData = new GameObject("GlobalAppData").AddComponent<GlobalAppData>();
        foreach (var mode in new[] { "siege", "domination", "conquest" })
            appData.stringDictionary[mode] = new StringTable { uniqueID = mode, en = char.ToUpper(mode[0]) + mode.Substring(1) };
        var canvas = Canvas();
        var popup = Ui<FriendlyBattlePopupHandler>("FriendlyBattle", canvas, Vector2.zero, new Vector2(800f, 1000f));
        foreach (var field in new[] { "headerTF", "selectionTF", "infoTF", "fightButtonTF" })
            Set(popup, field, Ui<Text>(field, popup.transform, Vector2.zero, new Vector2(400f, 60f)));
        var modes = Ui<Dropdown>("MapSelection", popup.transform, new Vector2(0f, 300f), new Vector2(400f, 60f));
        modes.captionText = Ui<Text>("Label", modes.transform, Vector2.zero, new Vector2(400f, 60f));
        Set(popup, "mapSelection", modes);

        popup.Initialise();
        // Initialise shows the first mode in the caption.
        Assert.Equal("Siege", modes.captionText.text);

        Run("click MapSelection");
        // Unity's Dropdown names its list items "Item n: text", and the third mode is index 2.
        Assert.Contains("button Canvas/FriendlyBattle/MapSelection/Dropdown List/Item 2: Conquest [interactable]", Run("show"));
        Run("click Item 2: Conquest");

        Assert.Equal("Conquest", modes.captionText.text);
        Assert.Equal(2, modes.value);
        // Choosing an item closes the list.
        Assert.DoesNotContain("Dropdown List", Run("show"));
    }

    [Fact]
    public void TutorialStageLocksTheCardListScrollUntilItEnds()
    {
        var canvas = Canvas();
        var scroller = Ui<ScrollRectEx>("CardList", canvas, Vector2.zero, new Vector2(1080f, 1000f));
        scroller.gameObject.AddComponent<Image>();
        scroller.content = Ui<Image>("Content", scroller.transform, Vector2.zero, new Vector2(1080f, 3000f)).rectTransform;
        scroller.horizontal = false;
        scroller.verticalNormalizedPosition = 1f;
        var stageObject = new GameObject("Stage");
        stageObject.SetActive(false);
        var stage = stageObject.AddComponent<TutorialStageHandler>();
        Set(stage, "scrollerToBlock", scroller);
        // The scroller is set while the stage object is inactive, so the stage sees it when
        // activated.
        stageObject.SetActive(true);

        Run("drag 540 700 540 1300");
        // While the stage is active, a 600-px drag leaves the list at its top.
        Assert.Equal(1f, scroller.verticalNormalizedPosition, 3);

        stageObject.SetActive(false);
        // The list follows the finger from where the drag began (after the first 100-px step):
        // 500 of the 2000 units the content overhangs.
        Run("drag 540 700 540 1300");
        Assert.Equal(0.75f, scroller.verticalNormalizedPosition, 3);
    }

    [Fact]
    public void TapOnTheMapGivesItsWorldPointAndADragPansTheMap()
    {
        var cam = new GameObject("Main Camera").AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.orthographic = true;
        cam.orthographicSize = 10f;
        cam.transform.position = new Vector3(0f, 0f, -10f);
        var ground = new GameObject("Map");
        ground.layer = LayerMask.NameToLayer("Ground");
        // A 40 x 40 ground collider at the origin covers the whole 11.25 x 20 view, and LayerMask
        // keeps the input's ray casts to the Ground layer.
        ground.AddComponent<BoxCollider>().size = new Vector3(40f, 40f, 1f);
        new GameObject("CardDrag").AddComponent<CardDragHandler>();
        var inputObject = new GameObject("Input");
        // The input object stays inactive until UnitDropHandle and LayerMask are set, so
        // InputHandler starts with them.
        inputObject.SetActive(false);
        var input = inputObject.AddComponent<InputHandler>();
        input.UnitDropHandle = new GameObject("DropHandle");
        input.LayerMask = 1 << ground.layer;
        inputObject.SetActive(true);
        var clicks = new System.Collections.Generic.List<Vector2>();
        input.OnClicked += p => clicks.Add(new Vector2(p.x.AsFloat(), p.y.AsFloat()));
        Engine.Frame();

        // Three quarters across and up the screen is x 2.8125, y 5 of the 11.25 x 20 view.
        Run("drag 810 1440 810 1740");

        // One drag gives exactly one click, at the point where it began.
        Assert.Single(clicks);
        Assert.Equal(2.8125f, clicks[0].x, 3);
        Assert.Equal(5f, clicks[0].y, 3);
        // Each of the 6 steps moved the pointer 50 px up; the last held frame's pan is the reverse.
        Assert.Equal(-50f, input.DeltaDrag.y, 3);
        // Map dragging has stopped once the pointer is released.
        Assert.False(input.IsMapDragging);
    }
}
