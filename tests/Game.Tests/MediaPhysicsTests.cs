// Tests of the game's scripts that run on the physics, media and services stand-ins: renderers and
// materials, legacy animation, particles and audio listeners, as the engine runs them frame by frame.
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class MediaPhysicsTests
{
    public MediaPhysicsTests() { Engine.Reset(); }

    static T Make<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

    /// <summary>Sets a field as the inspector would, private [SerializeField] ones too.</summary>
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    [Fact]
    public void RiverScrollsItsOwnMaterialCopyByTimeAndSpeed()
    {
        var water = new Material { name = "Water" };
        var river = Make<MeshRenderer>("River");
        var bank = Make<MeshRenderer>("Bank");
        river.sharedMaterials = new[] { new Material(), water };
        bank.sharedMaterial = water;
        var scroll = river.gameObject.AddComponent<RiverAnimation>();
        Set(scroll, "river", river);
        Set(scroll, "materialID", 1);
        Set(scroll, "speed", 2f);
        Set(scroll, "offsetX", 0.5f);
        Set(scroll, "offsetY", -1f);

        Engine.RunFrames(30);

        Vector2 offset = river.materials[1].GetTextureOffset("_MainTex");
        Assert.Equal(1f, offset.x, 3);
        Assert.Equal(-2f, offset.y, 3);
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
        player.Animation.clip = new AnimationClip { length = 1f };

        player.PlayAnimation();
        Engine.RunFrames(20);
        Assert.True(player.Animation.isPlaying);
        player.PlayAnimation();
        Engine.RunFrames(20);
        Assert.True(player.Animation.isPlaying);
        Engine.RunFrames(11);
        Assert.False(player.Animation.isPlaying);
    }

    [Fact]
    public void ParticlesRunOnRealTimeWhileTheGameIsPaused()
    {
        var particles = Make<ParticleSystem>("Sparks");
        particles.gameObject.AddComponent<TimeScaleIndependentParticleSimulator>();
        Time.timeScale = 0f;

        Engine.RunFrames(15);

        Assert.Equal(15 * Engine.FrameStep, particles.time, 4);
        Assert.Equal(0f, Time.time);
    }

    [Fact]
    public void OnlyOneAudioListenerStaysEnabled()
    {
        var menuListener = Make<AudioListener>("MenuCamera");
        var checker = menuListener.gameObject.AddComponent<CheckForMultipleAudioListeners>();
        checker.ControlledListener = menuListener;
        var matchListener = Make<AudioListener>("MatchCamera");

        Engine.Frame();
        Assert.False(menuListener.enabled);

        matchListener.gameObject.SetActive(false);
        Engine.Frame();
        Assert.True(menuListener.enabled);
    }
}
