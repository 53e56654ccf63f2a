// Tests of the game's scripts that run on the physics, media and services stand-ins: line-of-sight
// casts against collider shapes and layers, animator state machines with their behaviours,
// renderers and materials, legacy animation, particles and audio listeners, as the engine runs
// them frame by frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Same "Engine" collection as MatchTests, so these tests never run alongside them.
/// </summary>
[Collection("Engine")]
public class MediaPhysicsTests
{
    public MediaPhysicsTests()
    {
        Engine.Reset();
        // A new directory name under the temp path for every test, made unique by a GUID in "N"
        // form, so nothing saved by one test is read by the next.
        Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "media-tests-" + Guid.NewGuid().ToString("N"));
    }

    static T Make<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

    /// <summary>Sets a field as the inspector would, private [SerializeField] ones too.</summary>
    static void Set(object target, string field, object value)
    {
        // GetField returns null for a name that does not exist, so a misspelt field throws
        // NullReferenceException here.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    [Fact]
    public void RiverScrollsItsOwnMaterialCopyByTimeAndSpeed()
    {
        var water = new Material { name = "Water" };
        var river = Make<MeshRenderer>("River");
        var bank = Make<MeshRenderer>("Bank");
        // The water material is shared by the river's second slot and by the bank.
        river.sharedMaterials = new[] { new Material(), water };
        bank.sharedMaterial = water;
        var scroll = river.gameObject.AddComponent<RiverAnimation>();
        Set(scroll, "river", river);
        // Slot 1 is the water material.
        Set(scroll, "materialID", 1);
        Set(scroll, "speed", 2f);
        Set(scroll, "offsetX", 0.5f);
        Set(scroll, "offsetY", -1f);

        // Thirty frames give offsets of speed times offset: 2 × 0.5 = 1 and 2 × −1 = −2, which
        // fits one second of game time.
        Engine.RunFrames(30);

        Vector2 offset = river.materials[1].GetTextureOffset("_MainTex");
        Assert.Equal(1f, offset.x, 3);
        Assert.Equal(-2f, offset.y, 3);
        // The river scrolls its own copy; the shared water material, the bank and the river's
        // first slot keep offset zero.
        Assert.NotSame(water, river.materials[1]);
        Assert.Equal(Vector2.zero, water.GetTextureOffset("_MainTex"));
        Assert.Equal(Vector2.zero, bank.materials[0].GetTextureOffset("_MainTex"));
        Assert.Equal(Vector2.zero, river.materials[0].GetTextureOffset("_MainTex"));
    }

    [Fact]
    public void AnimationPlayerRestartsTheClipWhichEndsAfterItsLength()
    {
        var player = Make<AnimationPlayer>("Banner");
        player.Animation = player.gameObject.AddComponent<Animation>();
        // A one-second clip.
        player.Animation.clip = new AnimationClip { length = 1f };

        player.PlayAnimation();
        Engine.RunFrames(20);
        Assert.True(player.Animation.isPlaying);
        // After 20 frames the clip is played again, restarting it.
        player.PlayAnimation();
        Engine.RunFrames(20);
        // 40 frames after the first start it still plays, which holds only because the second call
        // restarted it.
        Assert.True(player.Animation.isPlaying);
        Engine.RunFrames(11);
        // 31 frames after the restart, past the one-second length, the clip has ended.
        Assert.False(player.Animation.isPlaying);
    }

    [Fact]
    public void ParticlesRunOnRealTimeWhileTheGameIsPaused()
    {
        var particles = Make<ParticleSystem>("Sparks");
        particles.gameObject.AddComponent<TimeScaleIndependentParticleSimulator>();
        // With timeScale 0, game time stands still.
        Time.timeScale = 0f;

        Engine.RunFrames(15);

        // The particle time still advances by the engine's frame step on each of the 15 frames
        // while Time.time stays 0.
        Assert.Equal(15 * Engine.FrameStep, particles.time, 4);
        Assert.Equal(0f, Time.time);
    }

    [Fact]
    public void OnlyOneAudioListenerStaysEnabled()
    {
        var menuListener = Make<AudioListener>("MenuCamera");
        var checker = menuListener.gameObject.AddComponent<CheckForMultipleAudioListeners>();
        // The checker controls only the menu camera's listener.
        checker.ControlledListener = menuListener;
        var matchListener = Make<AudioListener>("MatchCamera");

        Engine.Frame();
        // With a second listener enabled, the controlled one is switched off after one frame.
        Assert.False(menuListener.enabled);

        matchListener.gameObject.SetActive(false);
        Engine.Frame();
        // Once the other listener's object is inactive, the controlled one is switched back on.
        Assert.True(menuListener.enabled);
    }

    static T Collider<T>(string name, string layer, Vector3 position) where T : Collider2D
    {
        var go = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
        go.transform.position = position;
        return go.AddComponent<T>();
    }

    [Fact]
    public void VisionIsBlockedOnlyByAVisBlockerOnTheLine()
    {
        var wall = Collider<BoxCollider2D>("Wall", "VisBlocker", new Vector3(0f, 3f, 0f));
        // The wall spans x −2 to 2 and y 2.75 to 3.25.
        wall.size = new Vector2(4f, 0.5f);
        var shooter = new Vector3(0f, 0f, 0f);

        // The line to (1, 6) crosses y = 3 at x = 0.5, inside the wall.
        Assert.True(Physics2DHelper.RaycastHitsColliderWithLayer(shooter, new Vector3(1f, 6f, 0f), "VisBlocker"));
        // The line to (6, 1) never rises above y = 1, so it stays below the wall.
        Assert.False(Physics2DHelper.RaycastHitsColliderWithLayer(shooter, new Vector3(6f, 1f, 0f), "VisBlocker"));
        // A line ending at y = 2.5 stops short of the wall's lower edge at 2.75.
        Assert.False(Physics2DHelper.RaycastHitsColliderWithLayer(shooter, new Vector3(0f, 2.5f, 0f), "VisBlocker"));
        // A layer name no collider uses finds nothing.
        Assert.False(Physics2DHelper.RaycastHitsColliderWithLayer(shooter, new Vector3(1f, 6f, 0f), "NoSuchLayer"));

        // Turned by 90 degrees the wall no longer crosses the line to (2, 6).
        Assert.True(Physics2DHelper.RaycastHitsColliderWithLayer(shooter, new Vector3(2f, 6f, 0f), "VisBlocker"));
        wall.transform.eulerAngles = new Vector3(0f, 0f, 90f);
        // Turned, the wall spans x −0.25 to 0.25 and y 1 to 5; along the line to (2, 6), x = y / 3
        // is at least 0.33 for y from 1 to 5, so it misses.
        Assert.False(Physics2DHelper.RaycastHitsColliderWithLayer(shooter, new Vector3(2f, 6f, 0f), "VisBlocker"));

        wall.enabled = false;
        // A disabled collider no longer blocks even a line straight through it.
        Assert.False(Physics2DHelper.RaycastHitsColliderWithLayer(shooter, new Vector3(0f, 6f, 0f), "VisBlocker"));
    }

    [Fact]
    public void VisionLooksPastCollidersOnOtherLayersAndThroughCircles()
    {
        Collider<CircleCollider2D>("Unit", "Ground", new Vector3(0f, 2f, 0f)).radius = 1f;
        var rock = Collider<CircleCollider2D>("Rock", "VisBlocker", new Vector3(0f, 5f, 0f));
        rock.radius = 0.5f;
        // The rock's radius of 0.5 scaled by 4 becomes 2, so it covers y 3 to 7 on the y axis.
        rock.transform.localScale = new Vector3(4f, 4f, 1f);

        // The line runs through the Ground circle, which does not block, and reaches the rock at y
        // = 3.
        Assert.True(Physics2DHelper.RaycastHitsColliderWithLayer(Vector3.zero, new Vector3(0f, 3.5f, 0f), "VisBlocker"));
        // Ending at 2.5 the line is inside the Ground circle only, short of the rock.
        Assert.False(Physics2DHelper.RaycastHitsColliderWithLayer(Vector3.zero, new Vector3(0f, 2.5f, 0f), "VisBlocker"));
        // The line to (4, 8) passes the rock's centre at a distance of 5 / √5 ≈ 2.24, beyond its
        // radius of 2.
        Assert.False(Physics2DHelper.RaycastHitsColliderWithLayer(Vector3.zero, new Vector3(4f, 8f, 0f), "VisBlocker"));
    }

    /// <summary>A unit as a prefab holds it: body collider, rigid body, Entity and its model.</summary>
    static Entity Unit(string name, Vector3 position, PlayerSlot slot, string layer = "Ground")
    {
        var go = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
        go.transform.position = position;
        go.AddComponent<Rigidbody2D>();
        // The body radius of 0.5 is used in the traces below.
        go.AddComponent<CircleCollider2D>().radius = 0.5f;
        var entity = go.AddComponent<Entity>();
        entity.Model = go.AddComponent<EntityModel>();
        entity.Model.PlayerSlotBelongingTo = slot;
        // Not a ghost, so area queries may count it.
        entity.Model.IsGhost = false;
        return entity;
    }

    static Triggerable2DColliderRelay Range(string name, float radius)
    {
        var go = new GameObject(name);
        var trigger = go.AddComponent<CircleCollider2D>();
        trigger.isTrigger = true;
        trigger.radius = radius;
        var relay = go.AddComponent<Triggerable2DColliderRelay>();
        // The tracking list is created here; the relay adds to it.
        relay.EntitiesInCollider = new List<Entity>();
        return relay;
    }

    [Fact]
    public void RangeTriggerTracksAUnitWalkingThroughIt()
    {
        GameManager.IsSinglePlayer = true;
        var range = Range("TowerRange", 3f);
        var log = new List<string>();
        range.OnTrigger2DColliderEnter += c => log.Add("enter " + c.name);
        range.OnTrigger2DColliderExit += c => log.Add("exit " + c.name);
        var unit = Unit("Trooper", new Vector3(-6f, 0f, 0f), PlayerSlot.Player2);
        // The unit starts 6 left of the range at 4 units per second; its 0.5 radius first touches
        // the radius-3 range at x = −3.5, after 0.625 s.
        unit.GetComponent<Rigidbody2D>().velocity = new Vector2(4f, 0f);

        Engine.RunFrames(15);
        // After 15 frames, at x = −4, it is still outside.
        Assert.Empty(range.EntitiesInCollider);
        Engine.RunFrames(15);
        // After 30 frames, at x = −2, it is tracked.
        Assert.Equal(new[] { unit }, range.EntitiesInCollider);
        Engine.RunFrames(45);
        // After 75 frames, at x = 4, its edge at 3.5 is past the range: exactly one enter and one
        // exit were reported.
        Assert.Empty(range.EntitiesInCollider);
        Assert.Equal(new[] { "enter Trooper", "exit Trooper" }, log);
        Assert.InRange(unit.transform.position.x, 3.9f, 4.1f);
    }

    [Fact]
    public void RangeTriggerSkipsRejectedUnitsAndDropsUnitsWhoseColliderGoesOff()
    {
        GameManager.IsSinglePlayer = true;
        var range = Range("AuraRange", 2f);
        // Only Player1 units pass the tracking test.
        range.EntityTrackingTestDelegate = e => e.Model.PlayerSlotBelongingTo == PlayerSlot.Player1;
        var removed = new List<Entity>();
        range.OnEntityRemovedFromTrackList += removed.Add;
        var friend = Unit("Friend", new Vector3(1f, 0f, 0f), PlayerSlot.Player1);
        var foe = Unit("Foe", new Vector3(-1f, 0f, 0f), PlayerSlot.Player2);
        // The wall overlaps the range as well but, having no Entity, never appears in the list.
        var wall = new GameObject("Wall").AddComponent<BoxCollider2D>();

        Engine.Frame();
        // Both units are inside radius 2; only the friend is tracked.
        Assert.Equal(new[] { friend }, range.EntitiesInCollider);

        friend.GetComponent<CircleCollider2D>().enabled = false;
        foe.transform.position = new Vector3(-5f, 0f, 0f);
        Engine.Frame();
        Assert.Empty(range.EntitiesInCollider);
        // Both removals are reported: the friend whose collider went off and the foe that walked
        // out, though the foe was never in the list.
        Assert.Equal(new[] { foe, friend }, removed.OrderBy(e => e.name));
    }

    [Fact]
    public void BodiesRunningIntoEachOtherReportTheCollisionButTriggersDoNot()
    {
        GameManager.IsSinglePlayer = true;
        var walker = Unit("Walker", new Vector3(-3.3f, 0f, 0f), PlayerSlot.Player1);
        // At 3 units per second the walker's edge reaches the tower's box, spanning −1 to 1, at x
        // = −1.5, after 0.6 s or 18 frames.
        walker.GetComponent<Rigidbody2D>().velocity = new Vector2(3f, 0f);
        var relay = walker.gameObject.AddComponent<Triggerable2DColliderRelay>();
        relay.EntitiesInCollider = new List<Entity>();
        var hits = new List<string>();
        relay.OnCollided2D += c => hits.Add(c.name);
        var tower = new GameObject("Tower");
        tower.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
        // The beacon trigger at −1.5 is touched by the walker before the tower is.
        Range("Beacon", 0.5f).transform.position = new Vector3(-1.5f, 0f, 0f);

        Engine.RunFrames(15);
        // After 15 frames, at x = −1.8, the walker is already inside the beacon trigger, yet no
        // collision is reported for it.
        Assert.Empty(hits);
        Engine.RunFrames(15);
        // By 30 frames the walker has run into the tower, the only collision reported.
        Assert.Equal(new[] { "Tower" }, hits);
        // The walker's relay sits on a solid collider and tracks no entities.
        Assert.Empty(relay.EntitiesInCollider);
    }

    [Fact]
    public void AreaQueryFindsEnemiesInTheCircleButNotGhostsHeldOrHiddenOnes()
    {
        var near = Unit("Near", new Vector3(2f, 0f, 0f), PlayerSlot.Player2);
        // At 3.4 the edge unit's 0.5 radius reaches 2.9, inside radius 3, so it counts by
        // collider, not by centre.
        var edge = Unit("Edge", new Vector3(0f, 3.4f, 0f), PlayerSlot.Player2);
        // At 3.6 the far unit's nearest point is 3.1, outside the circle.
        Unit("Far", new Vector3(0f, 3.6f, 0f), PlayerSlot.Player2);
        Unit("Ally", new Vector3(1f, 0f, 0f), PlayerSlot.Player1);
        Unit("Ghost", new Vector3(-1f, 0f, 0f), PlayerSlot.Player2).Model.IsGhost = true;
        Unit("Held", new Vector3(0f, -1f, 0f), PlayerSlot.Player2).Model.CurrentActionState = EntityActionState.HeldByPlayer;
        Unit("Hidden", new Vector3(0f, 1f, 0f), PlayerSlot.Player2, "Hidden");
        var part = new GameObject("Turret");
        part.transform.SetParent(near.transform, false);
        // A child collider on the near unit; the near unit must still be returned only once.
        part.AddComponent<BoxCollider2D>();

        List<Entity> hit = PhysicsCastHelper.GetEnemyEntitiesForPlayerInCircularArea(Vector3.zero, 3f, PlayerSlot.Player1);

        // Allies, ghosts, held units and units on the Hidden layer are all left out.
        Assert.Equal(new[] { edge, near }, hit.OrderBy(e => e.name));
    }

    [Fact]
    public void GravitonPushMovesTheTargetByForceOverMassUntilDragStopsIt()
    {
        GameManager.IsSinglePlayer = true;
        var light = Unit("Light", Vector3.zero, PlayerSlot.Player2);
        var heavy = Unit("Heavy", new Vector3(0f, 5f, 0f), PlayerSlot.Player2);
        // The same drag of 5 on both bodies; only the mass differs.
        foreach (var body in new[] { light, heavy }.Select(e => e.GetComponent<Rigidbody2D>())) body.drag = 5f;
        heavy.GetComponent<Rigidbody2D>().mass = 4f;
        var graviton = Make<GravitonTest>("Graviton");
        // The push force is 500 along x.
        graviton.Direction = new Vector2(500f, 0f);

        graviton.TargetEntity = light;
        graviton.PushEntity();
        graviton.TargetEntity = heavy;
        graviton.PushEntity();
        Engine.RunFrames(60);

        float lightWay = light.transform.position.x, heavyWay = heavy.transform.position.x;
        Assert.InRange(lightWay, 1.5f, 2.5f);
        // With four times the mass, the heavy unit travels a quarter of the light one's way.
        Assert.Equal(lightWay / 4f, heavyWay, 3);
        Engine.RunFrames(30);
        // Thirty more frames barely move the light unit: drag has stopped it.
        Assert.Equal(lightWay, light.transform.position.x, 2);
        // The push is along x only; the heavy unit keeps its y of 5.
        Assert.Equal(5f, heavy.transform.position.y);
    }

    [Fact]
    public void StoreAnswersEveryInAppPurchaseUnpaid()
    {
        // The static instance is cleared by reflection so the test starts with an uninitialised
        // store.
        typeof(IAPHelper).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        var appData = new GameObject("GlobalAppData").AddComponent<GlobalAppData>();
        // Only bundle gems_small is known to the store.
        appData.currencyBundles.Add(new currencyBundleData { uniqueID = "cb_1", bundleID = "gems_small" });
        var answers = new List<string>();
        Action<bool, int, string> callback = (paid, amount, reason) => answers.Add(paid + " " + amount + " " + reason);

        // A purchase before Initialize is refused at once.
        IAPHelper.Instance.Purchase("gems_small", callback);
        IAPHelper.Instance.Initialize();
        Engine.Frame();
        Assert.True(IAPHelper.Instance.IsInitialized);
        IAPHelper.Instance.Purchase("gems_small", callback);
        // The second purchase comes while the first is still open and is refused at once, so its
        // answer comes before the first one's decline on the next frame.
        IAPHelper.Instance.Purchase("gems_small", callback);
        Engine.Frame();
        // An id with no bundle is refused as not available.
        IAPHelper.Instance.Purchase("gems_huge", callback);

        Assert.Equal(new[] {
            "False 0 Store not initialized",
            "False 0 Another purchase is in progress",
            "False 0 PaymentDeclined",
            "False 0 Product not available: gems_huge" }, answers);
    }

    [Fact]
    public void MutedSoundHoldsAClipUntilTheSoundIsBackOn()
    {
        // The saved mute setting pauses the audio listener within one frame of the sound manager's
        // start.
        PlayerPrefs.SetInt("MuteSound", 1);
        var manager = Make<SoundManager>("SoundManager");
        var reward = manager.gameObject.AddComponent<AudioSource>();
        // A one-second clip.
        reward.clip = new AudioClip { length = 1f };
        manager.Mapping = new List<SoundManager.SoundIdToAudioSourceMapping> {
            new SoundManager.SoundIdToAudioSourceMapping { UISoundId = SoundManager.UISounds.Reward, AudioSource = reward } };
        Engine.Frame();
        Assert.True(AudioListener.pause);

        var claim = Make<PlayUISound>("ClaimButton");
        claim.sound = SoundManager.UISounds.Reward;
        claim.playSound();
        Engine.RunFrames(60);
        // While paused, 60 frames do not use up the clip; it is still playing.
        Assert.True(reward.isPlaying);

        AudioListener.pause = false;
        Engine.RunFrames(20);
        Assert.True(reward.isPlaying);
        Engine.RunFrames(11);
        // After unpausing, it plays 20 frames, then ends within 11 more, past 30 frames or one
        // second.
        Assert.False(reward.isPlaying);
    }

    [Fact]
    public void MouseWorldPositionIsWhereTheCameraRayMeetsTheGroundOfTheMaskedLayer()
    {
        // A square 1000 × 1000 screen.
        Screen.SetResolution(1000, 1000, true);
        var camera = Make<Camera>("MainCamera");
        camera.tag = "MainCamera";
        camera.orthographic = true;
        camera.transform.position = new Vector3(0f, 0f, -10f);
        var ground = new GameObject("Ground") { layer = LayerMask.NameToLayer("Ground") }.AddComponent<BoxCollider>();
        // The ground box spans x −4 to 4 and y −3 to 3.
        ground.size = new Vector3(8f, 6f, 0.2f);
        var handlerObject = new GameObject("InputHandler");
        // The handler's object is inactive while its fields are set and activated after, so its
        // start-up already sees the drop handle and layer mask.
        handlerObject.SetActive(false);
        var input = handlerObject.AddComponent<InputHandler>();
        input.UnitDropHandle = new GameObject("DropHandle");
        input.LayerMask = LayerMask.GetMask("Ground");
        handlerObject.SetActive(true);

        InputSimulator.SetMousePosition(new Vector2(750f, 600f));
        Vector3 onGround = input.GetMouseWorldPos();
        // With an orthographic half-height of 5 on a square screen, (750, 600) maps to x = 0.25 ×
        // 10 = 2.5 and y = 0.1 × 10 = 1.
        Assert.Equal(2.5f, onGround.x, 3);
        Assert.Equal(1f, onGround.y, 3);
        Assert.Equal(0.1f, onGround.z, 3);

        InputSimulator.SetMousePosition(new Vector2(950f, 500f));
        // (950, 500) maps to x = 4.5, outside the box, and returns (0, 0, 0.1).
        Assert.Equal(new Vector3(0f, 0f, 0.1f), input.GetMouseWorldPos());
        ground.transform.localScale = new Vector3(3f, 1f, 1f);
        // Scaled by 3 on x the box reaches 12, so the same point now hits at 4.5.
        Assert.Equal(4.5f, input.GetMouseWorldPos().x, 3);
        input.LayerMask = LayerMask.GetMask("Air");
        // With a mask holding only Air the ground is not hit, and the result is (0, 0, 0.1) again.
        Assert.Equal(new Vector3(0f, 0f, 0.1f), input.GetMouseWorldPos());
    }

    [Fact]
    public void EachCopyOfAnEnergyCostPopupEndsWithItsOwnAnimation()
    {
        // Tagged MainCamera so Camera.main finds it.
        Make<Camera>("MainCamera").tag = "MainCamera";
        var prefab = new GameObject("EnergyCosts", typeof(RectTransform));
        var element = prefab.AddComponent<EnergyCostsElement>();
        element.PlayerElements = new GameObject("PlayerElements");
        element.PlayerElements.transform.SetParent(prefab.transform, false);
        element.TxtCostPlayer = new GameObject("Cost", typeof(RectTransform)).AddComponent<Text>();
        element.TxtCostPlayer.transform.SetParent(prefab.transform, false);
        element.Animator = prefab.AddComponent<Animator>();
        element.Animator.AddState("Hidden");
        // PlayPlayer1 lasts one second and then passes to Done, which carries the AnimatorFinished
        // behaviour.
        element.Animator.AddState("PlayPlayer1", 1f, "Done");
        element.Animator.AddState("Done");
        element.Animator.AddBehaviour(new AnimatorFinished(), "Done");

        var first = UnityEngine.Object.Instantiate(element);
        var second = UnityEngine.Object.Instantiate(element);
        // Each copy is set up with its own position and cost.
        first.Setup(Vector2.zero, 3);
        second.Setup(Vector2.one, 5);
        Assert.Equal("5", second.TxtCostPlayer.text);
        first.Animator.SetTrigger("PlayPlayer1");
        // 40 frames, past the one-second state, take the first copy into Done.
        Engine.RunFrames(40);

        // Unity's == null is true for a destroyed object: the first copy is gone, while the second
        // copy and the prefab remain.
        Assert.True(first == null);
        Assert.False(second == null);
        Assert.False(element == null);
        second.Animator.SetTrigger("PlayPlayer1");
        Engine.RunFrames(40);
        // The second copy ends the same way once its own animator is triggered.
        Assert.True(second == null);
    }

    [Fact]
    public void LootBoxClipEventsSwitchItsEffectsOnAndOff()
    {
        var box = Make<triggerFXinAnimation>("LuckyBox");
        var fx = new GameObject[5];
        for (int i = 0; i < fx.Length; i++)
        {
            fx[i] = new GameObject("fx0" + (i + 1));
            // Every effect starts inactive.
            fx[i].SetActive(false);
        }
        box.fx01 = fx[0]; box.fx02 = fx[1]; box.fx03 = fx[2]; box.fx04 = fx[3]; box.fx05 = fx[4];
        var animator = box.gameObject.AddComponent<Animator>();
        animator.AddState("closed");
        // A two-second clip that returns to closed.
        animator.AddState("lucky_box_ani_01", 2f, "closed");
        animator.AddEvent("lucky_box_ani_01", 0.5f, "activateFX01");
        // Events at 0.5 s and 1 s, and one on entering closed.
        animator.AddEvent("lucky_box_ani_01", 1f, "activateAllFX");
        animator.AddEvent("closed", 0f, "switchOffAllFX");

        // One frame first so the animator starts in closed, the first state added.
        Engine.Frame();
        animator.SetTrigger("lucky_box_ani_01");
        Engine.RunFrames(18);
        // 18 frames after the trigger, past 0.5 s (15 frames), only fx01 is on.
        Assert.Equal(new[] { true, false, false, false, false }, fx.Select(f => f.activeSelf));
        Engine.RunFrames(15);
        // At 33 frames, past 1 s, every effect is on.
        Assert.All(fx, f => Assert.True(f.activeSelf));
        Engine.RunFrames(30);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("closed"));
        // At 63 frames, past 2 s, the box is back in closed and every effect is off.
        Assert.All(fx, f => Assert.False(f.activeSelf));
    }
}
