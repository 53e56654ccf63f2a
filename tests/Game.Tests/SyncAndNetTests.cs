// Tests of the game's code that runs in TrueSync's synced loop and over Photon, as the local
// TrueSync and Photon stand-ins run it.
using System;
using System.Collections.Generic;
using TrueSync;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SyncAndNetTests
{
    public SyncAndNetTests()
    {
        Engine.Reset();
        // One synced tick per frame.
        Engine.FrameStep = Engine.FixedStep;
    }

    static T Make<T>(string name, float x, float y) where T : Component
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0f);
        return go.AddComponent<T>();
    }

    [Fact]
    public void TransformMoveTestMovesAndTurnsPerSyncedSecond()
    {
        var mover = Make<TransformMoveTest>("Mover", 1f, 1f);
        mover.Direction = new TSVector2(2, -1);
        mover.rotation = 90;

        Engine.RunFrames(50);

        Vector3 position = mover.transform.position;
        Assert.Equal(3f, position.x, 3);
        Assert.Equal(0f, position.y, 3);
        Assert.Equal(90f, mover.transform.eulerAngles.z, 2);
    }

    [Fact]
    public void TriggerRelayReportsEnterStayAndExitWithTheOtherCollider()
    {
        var mover = Make<TransformMoveTest>("Mover", 0f, 0f);
        mover.Direction = new TSVector2(5, 0);
        var moving = mover.gameObject.AddComponent<TSCircleCollider2D>();
        moving.radius = FP.One / 2;
        moving.isTrigger = true;

        var relay = Make<TriggerableTSColliderRelay>("Relay", 2.05f, 0f);
        relay.gameObject.AddComponent<TSCircleCollider2D>().radius = FP.One / 2;
        var seen = new List<string>();
        relay.OnSyncedTriggerColliderEnter += c => { Assert.Same(moving, c); seen.Add("enter " + mover.transform.position.x.ToString("0.0")); };
        relay.OnSyncedTriggerColliderStay += c => seen.Add("stay");
        relay.OnSyncedTriggerColliderExit += c => seen.Add("exit " + mover.transform.position.x.ToString("0.0"));

        // 0.1 per tick: the circles touch from x = 1.05 to x = 3.05.
        Engine.RunFrames(40);

        Assert.Equal("enter 1.1", seen[0]);
        Assert.Equal("exit 3.1", seen[seen.Count - 1]);
        Assert.Equal(19, seen.Count - 2);
        Assert.All(seen.GetRange(1, 19), s => Assert.Equal("stay", s));
    }

    [Fact]
    public void TriggerRelayRefusesAnObjectWithoutCollider()
    {
        var relay = Make<TriggerableTSColliderRelay>("Relay", 0f, 0f);
        Assert.Throws<Exception>(() => relay.OnSyncedTriggerEnter(new GameObject("Plain")));
    }
}
