// Tests of the game's MonoBehaviours as the engine stand-in runs them: life cycle, frames, coroutines,
// Instantiate, Destroy, scenes and the host's commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Warzone.System;
using Xunit;

/// <summary>The engine is static: every test class that uses it joins this collection and calls Engine.Reset().</summary>
[CollectionDefinition("Engine")]
public class EngineCollection { }

/// <summary>
/// Joins the Engine collection, so xUnit runs it one test at a time with the other classes that use
/// the static engine, never in parallel with them.
/// </summary>
[Collection("Engine")]
public class CoreTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each starts from a reset engine and its own
    /// persistent data path.
    /// </summary>
    public CoreTests()
    {
        Engine.Reset();
        Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"));
    }

    /// <summary>
    /// Passing false to SetParent keeps the child's local position rather than its world position.
    /// </summary>
    static T Make<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    [Fact]
    public void AwakeRunsOnAddComponentAndStartBeforeTheFirstUpdate()
    {
        // CoroutineManager's Instance is already set when AddComponent returns, because Awake runs
        // inside it.
        var manager = Make<CoroutineManager>("Coroutines");
        Assert.Same(manager, CoroutineManager.Instance);

        // GlobalColors sets instance only once a frame has run, in Start before the first Update.
        var colors = Make<GlobalColors>("Colors");
        Assert.True(GlobalColors.instance == null);
        Engine.Frame();
        Assert.Same(colors, GlobalColors.instance);
    }

    [Fact]
    public void AwakeWaitsUntilTheObjectIsActivated()
    {
        var go = new GameObject("Formations");
        // Awake is put off while the object is inactive and runs when SetActive(true) is called.
        go.SetActive(false);
        var definition = go.AddComponent<SpawnFormationsLevelDefinition>();
        Assert.NotSame(definition, SpawnFormationsLevelDefinition.instance);
        go.SetActive(true);
        Assert.Same(definition, SpawnFormationsLevelDefinition.instance);
    }

    [Fact]
    public void UpdateRunsEveryFrameWithScaledTimeAndStopsWhenPaused()
    {
        var turner = Make<TurnElement>("Turner");
        // Thirty frames advance Time.time by 1 second, so each frame is 1/30 s; TurnElement turns
        // 5 degrees in that second.
        Engine.RunFrames(30);
        float angle = Vector3.Angle(Vector3.up, turner.transform.up);
        Assert.Equal(5f, angle, 2);
        Assert.Equal(1f, Time.time, 4);

        // With timeScale 0, scaled time stops: neither the angle nor Time.time moves, while
        // realtimeSinceStartup still gains 1 s over the 30 frames.
        Time.timeScale = 0f;
        Engine.RunFrames(30);
        Assert.Equal(angle, Vector3.Angle(Vector3.up, turner.transform.up), 4);
        Assert.Equal(1f, Time.time, 4);
        Assert.Equal(2f, Time.realtimeSinceStartup, 4);
    }

    [Fact]
    public void FollowerTracksItsTargetInWorldSpace()
    {
        var target = new GameObject("Target");
        var parent = new GameObject("Parent");
        parent.transform.position = new Vector3(10, 0, 0);
        target.transform.SetParent(parent.transform, false);
        // The target's world position is (11, 2, 0): the parent's (10, 0, 0) plus local (1, 2, 0).
        target.transform.localPosition = new Vector3(1, 2, 0);

        var camera = Make<FollowObject>("Camera");
        camera.SetupForNewTarget(target, 4f);
        Engine.Frame();
        // Unity's Vector3 == allows a small tolerance, hence Assert.True instead of Assert.Equal;
        // the follower takes the target's x and y at z = 5.
        Assert.True(new Vector3(11, 2, 5) == camera.transform.position);

        // Turning the parent 90 degrees about z maps local (1, 2) to (-2, 1), moving the target to
        // (8, 1, 0).
        parent.transform.Rotate(0, 0, 90);
        Engine.Frame();
        Assert.True(new Vector3(8, 1, 5) == camera.transform.position);
    }

    [Fact]
    public void WaypointDeactivatesItsDirectChildrenOnStart()
    {
        var waypoint = Make<Waypoint>("Waypoint");
        var fork = new GameObject("Fork");
        fork.transform.SetParent(waypoint.transform);
        new GameObject("Deeper").transform.SetParent(fork.transform);

        // Start turns off only Fork, the direct child; Deeper keeps activeSelf but becomes
        // inactive in the hierarchy.
        Engine.Frame();
        Assert.False(fork.activeSelf);
        Assert.False(waypoint.transform.Find("Fork/Deeper").gameObject.activeInHierarchy);
        // GameObject.Find skips objects that are inactive in the hierarchy, so Deeper is not found
        // but Waypoint is.
        Assert.Null(GameObject.Find("Deeper"));
        Assert.NotNull(GameObject.Find("Waypoint"));
    }

    [Fact]
    public void CoroutinesWaitForTimeFramesAndConditionsAndNest()
    {
        var manager = Make<CoroutineManager>("Coroutines");
        var log = new List<string>();
        bool open = false;
        IEnumerator Inner(string tag)
        {
            yield return new WaitUntil(() => open);
            log.Add(tag + "@" + Time.frameCount);
        }
        IEnumerator Outer()
        {
            log.Add("start@" + Time.frameCount);
            yield return null;
            log.Add("next@" + Time.frameCount);
            yield return new WaitForSeconds(0.45f);
            log.Add("waited@" + Time.frameCount);
            yield return Inner("nested");
            open = false;
            yield return CoroutineManager.Instance.RunCoroutine(Inner("started"));
            log.Add("end@" + Time.frameCount);
        }

        // RunCoroutine runs Outer up to its first yield at once, so start is logged at frame 0.
        manager.RunCoroutine(Outer());
        Assert.Equal(new[] { "start@0" }, log);
        Engine.RunFrames(20);
        // yield null resumes in frame 1. WaitForSeconds(0.45) then needs 14 frames of 1/30 s
        // (0.467 s; 13 give only 0.433), ending at frame 15. The nested Inner waits on open
        // through frame 20.
        Assert.Equal(new[] { "start@0", "next@1", "waited@15" }, log);
        open = true;
        Engine.Frame();
        // Outer sets open back to false after the nested run, so it must be set again for the
        // started Inner.
        open = true;
        Engine.Frame();
        // The started coroutine finishing at frame 22 resumes Outer in that same frame, so end is
        // logged at 22 too.
        Assert.Equal(new[] { "start@0", "next@1", "waited@15", "nested@21", "started@22", "end@22" }, log);
    }

    [Fact]
    public void CoroutinesStopWhenTheirObjectIsDeactivatedButNotWhenTheBehaviourIsDisabled()
    {
        var manager = Make<CoroutineManager>("Coroutines");
        int ticks = 0;
        IEnumerator Tick() { while (true) { ticks++; yield return null; } }

        // The first tick runs inside RunCoroutine; two frames make 3, even with the behaviour
        // disabled.
        manager.RunCoroutine(Tick());
        manager.enabled = false;
        Engine.RunFrames(2);
        Assert.Equal(3, ticks);

        // Deactivating the object stops the coroutine for good: reactivating it does not resume
        // it, and ticks stays at 3.
        manager.gameObject.SetActive(false);
        Engine.RunFrames(2);
        manager.gameObject.SetActive(true);
        Engine.RunFrames(2);
        Assert.Equal(3, ticks);

        manager.gameObject.SetActive(false);
        var errors = new List<string>();
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
        // A coroutine started on an inactive object returns null and logs one error.
        Assert.Null(manager.RunCoroutine(Tick()));
        Assert.Single(errors);
    }

    [Fact]
    public void StoppedCoroutineNeverResumes()
    {
        var manager = Make<CoroutineManager>("Coroutines");
        int ticks = 0;
        IEnumerator Tick() { while (true) { ticks++; yield return new WaitForEndOfFrame(); } }
        // One tick inside RunCoroutine and one at the end of the first frame make 2; none follow
        // the stop.
        var running = manager.RunCoroutine(Tick());
        Engine.Frame();
        manager.StopCoroutine(running);
        Engine.RunFrames(3);
        Assert.Equal(2, ticks);
    }

    [Fact]
    public void DestroyTakesEffectAtTheEndOfTheFrameAndNullsTheSingleton()
    {
        var first = Make<GlobalColors>("Colors");
        Engine.Frame();
        // Destroy only marks the object, which stays alive until the frame ends. After that
        // Unity's overloaded == treats it as null, and the singleton is cleared too.
        UnityEngine.Object.Destroy(first.gameObject);
        Assert.True(first != null);
        Engine.Frame();
        Assert.True(first == null);
        Assert.True(GlobalColors.instance == null);

        var second = Make<GlobalColors>("Colors2");
        Engine.Frame();
        Assert.Same(second, GlobalColors.instance);

        // With a 0.95 s delay, 28 frames give 0.933 s and leave it alive; the 29th reaches 0.967 s
        // and destroys it.
        UnityEngine.Object.Destroy(second.gameObject, 0.95f);
        Engine.RunFrames(28);
        Assert.True(second != null);
        Engine.Frame();
        Assert.True(second == null);
    }

    [Fact]
    public void InstantiateClonesAPrefabWithReferencesIntoTheClone()
    {
        var outside = new GameObject("Outside");
        Engine.RegisterPrefab("Tests/Toggle", () =>
        {
            var root = new GameObject("Toggle");
            var on = new GameObject("On");
            var off = new GameObject("Off");
            on.transform.SetParent(root.transform);
            off.transform.SetParent(root.transform);
            var toggle = root.AddComponent<ToggleGameObject>();
            // activeIcon and inactiveIcon are private fields, so they are set through reflection.
            SetField(toggle, "activeIcon", on);
            SetField(toggle, "inactiveIcon", off);
            var follow = root.AddComponent<FollowObject>();
            follow.CurrentlyFollowingObject = outside;
            var formations = root.AddComponent<SpawnFormationsLevelDefinition>();
            formations.SpawnFormations = new List<SpawnFormations> { new SpawnFormations { Positions = new List<Vector2> { Vector2.one } } };
            return root;
        });

        // The loaded prefab is inactive, so none of its Awake methods run and FindObjectOfType
        // does not see it.
        var prefab = Resources.Load<GameObject>("Tests/Toggle");
        Assert.False(prefab.activeInHierarchy);
        Assert.True(SpawnFormationsLevelDefinition.instance == null);
        Assert.Null(UnityEngine.Object.FindObjectOfType<ToggleGameObject>());

        // The clone is active, its name gets (Clone) appended, and Awake runs on its components.
        var clone = UnityEngine.Object.Instantiate(prefab, new Vector3(3, 0, 0), Quaternion.identity);
        Assert.Equal("Toggle(Clone)", clone.name);
        Assert.Same(clone.GetComponent<SpawnFormationsLevelDefinition>(), SpawnFormationsLevelDefinition.instance);
        // References to the prefab's own children now point at the clone's children, so Initialise
        // changes only the clone's On. The reference to Outside, which lies outside the prefab,
        // stays as it was.
        clone.GetComponent<ToggleGameObject>().Initialise(false);
        Assert.False(clone.transform.Find("On").gameObject.activeSelf);
        Assert.True(prefab.transform.Find("On").gameObject.activeSelf);
        Assert.Same(outside, clone.GetComponent<FollowObject>().CurrentlyFollowingObject);

        // The SpawnFormations list is copied deeply: a position added to the clone's list leaves
        // the prefab's list with one.
        SpawnFormationsLevelDefinition.instance.SpawnFormations[0].Positions.Add(Vector2.zero);
        Assert.Single(prefab.GetComponent<SpawnFormationsLevelDefinition>().SpawnFormations[0].Positions);
        Assert.Equal(2, SpawnFormationsLevelDefinition.GetFormationsForUnitCount(2).Positions.Count);
        // Only the clone is counted; the prefab is not a scene object.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<ToggleGameObject>());
    }

    [Fact]
    public void InvokeCallsAMethodByNameAfterTheDelayUnlessCancelled()
    {
        var blocker = Make<RaycastBlockerHandler>("Blocker");
        blocker.LoadingSpinner = new GameObject("Spinner");
        blocker.Show(false);
        // 0.5 s is 15 frames of 1/30 s: after 14 frames (0.467 s) the blocker is still shown, and
        // the 15th hides it.
        blocker.Invoke("Hide", 0.5f);
        Engine.RunFrames(14);
        Assert.True(blocker.gameObject.activeSelf);
        Engine.Frame();
        Assert.False(blocker.gameObject.activeSelf);

        blocker.Show(true);
        blocker.Invoke("Hide", 0.5f);
        Assert.True(blocker.IsInvoking("Hide"));
        // Cancelled before the delay ends, Hide does not run even 30 frames (1 s) later.
        blocker.CancelInvoke("Hide");
        Engine.RunFrames(30);
        Assert.True(blocker.gameObject.activeSelf);
    }

    [Fact]
    public void SingleSceneLoadKeepsOnlyDontDestroyOnLoadObjects()
    {
        var loaded = new List<string>();
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name + ":" + mode);
        Engine.RegisterScene("Menu", () => Make<GlobalColors>("MenuColors"));
        Engine.RegisterScene("Overlay", () => Make<Waypoint>("OverlayRoot"));
        var keeper = Make<CoroutineManager>("Keeper");
        // Survives scene loads, so the coroutine started on it below keeps running across them.
        UnityEngine.Object.DontDestroyOnLoad(keeper.gameObject);
        var temporary = new GameObject("Temporary");

        // A single-mode load takes effect in the next frame: Temporary exists until then, and
        // afterwards the kept object and the scene's own objects remain.
        SceneManager.LoadScene("Menu");
        Assert.True(temporary != null);
        Engine.Frame();
        Assert.True(temporary == null);
        Assert.True(keeper != null);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Equal("MenuColors", GlobalColors.instance.name);

        // An additive load keeps Menu active; Overlay, the second scene registered, is expected at
        // build index 1.
        var op = SceneManager.LoadSceneAsync("Overlay", LoadSceneMode.Additive);
        string seen = null;
        IEnumerator WaitAndUnload()
        {
            yield return op;
            var overlay = SceneManager.GetSceneByName("Overlay");
            seen = overlay.buildIndex + ":" + string.Join(",", overlay.GetRootGameObjects().Select(g => g.name));
            yield return SceneManager.UnloadSceneAsync("Overlay");
        }
        keeper.RunCoroutine(WaitAndUnload());
        // Four frames cover the async load, the read of its root objects and the unload.
        Engine.RunFrames(4);
        Assert.Equal("1:OverlayRoot", seen);
        Assert.Equal(new[] { "Menu:Single", "Overlay:Additive" }, loaded);
        Assert.False(SceneManager.GetSceneByName("Overlay").IsValid());
        Assert.Equal(1, SceneManager.sceneCount);
        Assert.NotNull(GameObject.Find("MenuColors"));
    }

    [Fact]
    public void StopwatchFollowsScaledTimeOrRealTimeWhilePaused()
    {
        var scaled = new Stopwatch();
        // UnscaledTime makes this stopwatch count real time, which keeps going while timeScale is
        // 0.
        var unscaled = new Stopwatch(StopWatchUpdateType.UnscaledTime);
        int timeUps = 0;
        unscaled.OnTimeIsUp += () => timeUps++;
        scaled.Start(10f);
        unscaled.Start(0.5f);
        Time.timeScale = 0f;
        // The stopwatches are advanced by calling UpdateTime after each frame.
        for (int i = 0; i < 30; i++)
        {
            Engine.Frame();
            scaled.UpdateTime();
            unscaled.UpdateTime();
        }
        Assert.Equal(0f, scaled.TimePassedSinceStart);
        // Thirty frames are 1 s of real time, but the unscaled watch stops at its 0.5 s limit and
        // raises OnTimeIsUp once.
        Assert.Equal(0.5f, unscaled.TimePassedSinceStart);
        Assert.Equal(1, timeUps);
    }

    [Fact]
    public void AbTestGroupIsKeptInPlayerPrefsAcrossSessions()
    {
        var drawn = ABTestManager.GetTestGroup(ABTestManager.TestType.TutorialMap);
        // Reset begins a new session but keeps PlayerPrefs, so the group drawn before is read
        // back.
        Engine.Reset();
        Assert.True(PlayerPrefs.HasKey("ABTestGroup_TutorialMap"));
        Assert.Equal(drawn, ABTestManager.GetTestGroup(ABTestManager.TestType.TutorialMap));
    }

    [Fact]
    public void HostCommandsRunFramesAndShowTheActiveHierarchy()
    {
        var turner = Make<TurnElement>("Turner");
        Make<Waypoint>("Child", turner.transform);
        // frames 3 runs three frames and reports true; an unknown command such as fly returns
        // false.
        Assert.True(Commands.Run("frames 3"));
        Assert.Equal(3, Time.frameCount);
        Assert.False(Commands.Run("fly"));

        var output = new StringWriter();
        var previous = Console.Out;
        Console.SetOut(output);
        try { Commands.Run("show"); } finally { Console.SetOut(previous); }
        // show prints each active object's name, indented two spaces per level; carriage returns
        // are stripped so the check also holds with Windows line endings.
        Assert.Equal("Turner\n  Child\n", output.ToString().Replace("\r", ""));
    }

    static void SetField(object target, string field, object value)
    {
        // Sets a private instance field by name; a wrong name makes GetField return null, and
        // SetValue then throws.
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }
}
