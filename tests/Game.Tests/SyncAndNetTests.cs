// Tests of the game's code that runs in TrueSync's synced loop and over Photon, as the local
// TrueSync and Photon stand-ins run it.
using System;
using System.Collections.Generic;
using TrueSync;
using UnityEngine;
using Xunit;

/// <summary>
/// These tests share the static Engine with the other "Engine" collection classes, so they do not
/// run in parallel with them.
/// </summary>
[Collection("Engine")]
public class SyncAndNetTests
{
    public SyncAndNetTests()
    {
        // Reset first, then the frame step is tied to the fixed step, so each test's frame counts
        // are also synced tick counts.
        Engine.Reset();
        // One synced tick per frame.
        Engine.FrameStep = Engine.FixedStep;
    }

    static T Make<T>(string name, float x, float y) where T : Component
    {
        // The position is set before the component is added, so the component already sees its
        // starting point when it starts up.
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

        // The asserts expect one synced second here, so 50 ticks of 0.02 s each. Position: x = 1 +
        // 2·1 = 3 and y = 1 + (−1)·1 = 0; the turn is 90° per second, so the angle is 90°.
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

        // Placing the relay at 2.05 keeps the touching distances off the mover's 0.1 grid, so no
        // tick lands exactly on the edge.
        var relay = Make<TriggerableTSColliderRelay>("Relay", 2.05f, 0f);
        relay.gameObject.AddComponent<TSCircleCollider2D>().radius = FP.One / 2;
        var seen = new List<string>();
        // Assert.Same inside the handler checks that the collider passed in is the moving one, not
        // the relay's own.
        relay.OnSyncedTriggerColliderEnter += c => { Assert.Same(moving, c); seen.Add("enter " + mover.transform.position.x.ToString("0.0")); };
        relay.OnSyncedTriggerColliderStay += c => seen.Add("stay");
        relay.OnSyncedTriggerColliderExit += c => seen.Add("exit " + mover.transform.position.x.ToString("0.0"));

        // 0.1 per tick: the circles touch from x = 1.05 to x = 3.05.
        Engine.RunFrames(40);

        // The first grid position past 1.05 is 1.1, and the first past 3.05 is 3.1.
        Assert.Equal("enter 1.1", seen[0]);
        Assert.Equal("exit 3.1", seen[seen.Count - 1]);
        // The positions 1.1 to 3.0 are 20 ticks in contact: one enter, then 19 stays, then the
        // exit at 3.1.
        Assert.Equal(19, seen.Count - 2);
        Assert.All(seen.GetRange(1, 19), s => Assert.Equal("stay", s));
    }

    [Fact]
    public void TriggerRelayRefusesAnObjectWithoutCollider()
    {
        var relay = Make<TriggerableTSColliderRelay>("Relay", 0f, 0f);
        // Assert.Throws needs the exact type, so the relay is expected to throw a plain Exception,
        // and a subclass would fail the test.
        Assert.Throws<Exception>(() => relay.OnSyncedTriggerEnter(new GameObject("Plain")));
    }

    [Fact]
    public void PlayerMessageSentAsSyncedInputReachesTheLevelOnce()
    {
        GameManager.IsSinglePlayer = true;
        new GameObject("Net").AddComponent<NetLauncher>();
        new GameObject("Game").AddComponent<GameManager>();
        new GameObject("Randomizer").AddComponent<SeededRandomizer>();
        var idleInput = new GameObject("Input");
        // The inactive object gives InputHandler an instance whose own frame logic does not run.
        idleInput.SetActive(false);
        InputHandler._instance = idleInput.AddComponent<InputHandler>();
        var level = new GameObject("Level").AddComponent<Level>();
        var handler = new GameObject("PlayerInput").AddComponent<PlayerGlobalInputHandler>();
        var messages = new List<string>();
        level.OnPlayerMessage += (slot, id) => messages.Add(slot + ":" + id);

        // One frame lets the components start up; the level then holds the handler as its local
        // player input.
        Engine.Frame();
        Assert.Same(handler, level.LocalPlayerInputHandler);
        handler.SyncMessage(7);
        // The message is sent once and three ticks run, and exactly one entry is expected, so the
        // synced input reaches the level once and is not repeated on every tick.
        Engine.RunFrames(3);

        Assert.Equal(new[] { "Player1:7" }, messages);
    }

    static GameManager StartNetwork(MatchmakingType matchmaking)
    {
        GameManager.IsSinglePlayer = true;
        var appData = new GameObject("GlobalAppData").AddComponent<GlobalAppData>();
        // A trophy count is set because ranked matchmaking reads it from the profile.
        appData.playerProfile = new ProfileData { trophies = 1200 };
        new GameObject("Net").AddComponent<NetLauncher>();
        var game = new GameObject("Game").AddComponent<GameManager>();
        game.MatchmakingType = matchmaking;
        Engine.Frame();
        return game;
    }

    class RandomJoinFailures : MonoBehaviour
    {
        public int Count;
        void OnPhotonRandomJoinFailed(object[] codeAndMsg) { Count++; }
    }

    [Fact]
    public void RandomMatchmakingFindsNoRoomAndHostsItsOwnAsMaster()
    {
        GameManager game = StartNetwork(MatchmakingType.Random);
        int lobbies = 0, playersInRoom = 0;
        NetLauncher.Instance.OnLobbyJoined += () => lobbies++;
        game.OnPlayerConnected += count => playersInRoom = count;
        var failures = new GameObject("Listener").AddComponent<RandomJoinFailures>();

        NetLauncher.Instance.StartPhotonMatch();
        // Six frames cover connecting, joining the lobby, the failed random join and hosting a
        // room.
        Engine.RunFrames(6);

        Assert.Equal(1, lobbies);
        Assert.Equal(1, failures.Count);
        Assert.True(PhotonNetwork.inRoom);
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.Equal(1, playersInRoom);
        Assert.Equal(PlayerSlot.Player1, game.PlayerFaction);
        // Once a networked room is set up, the game is expected to leave single-player mode.
        Assert.False(GameManager.IsSinglePlayer);
    }

    [Fact]
    public void RankedMatchmakingWidensElevenTimesThenHostsTheRoom()
    {
        StartNetwork(MatchmakingType.ByTrophyRanking);
        var failures = new GameObject("Listener").AddComponent<RandomJoinFailures>();

        NetLauncher.Instance.StartPhotonMatch();
        // After 10 frames the widening attempts are still running; the next 10 let the last one
        // fail and the room be created.
        Engine.RunFrames(10);
        Assert.False(PhotonNetwork.inRoom);
        Engine.RunFrames(10);

        // One failure for the first attempt plus one for each of MaxMatchAttempts widenings.
        Assert.Equal(1 + NetLauncher.Instance.MaxMatchAttempts, failures.Count);
        Assert.True(PhotonNetwork.inRoom);
        Assert.Equal("Host", PhotonNetwork.playerName);
    }

    [Fact]
    public void LeavingTheRoomDisconnectsFromPhoton()
    {
        GameManager game = StartNetwork(MatchmakingType.Random);
        int disconnects = 0;
        NetLauncher.Instance.OnPhotonDisconnected += () => disconnects++;
        NetLauncher.Instance.StartPhotonMatch();
        Engine.RunFrames(6);
        // The status is set by hand so that LeaveRoom sees a connected match and resets the
        // status.
        game.PhotonConnectStatus = PhotonConnectionStatus.Connected;

        NetLauncher.Instance.LeaveRoom();
        Engine.RunFrames(3);

        Assert.False(PhotonNetwork.inRoom);
        Assert.False(PhotonNetwork.connected);
        Assert.Equal(1, disconnects);
        Assert.Equal(PhotonConnectionStatus.Disconnected, game.PhotonConnectStatus);
    }

    [Fact]
    public void OnlyTheMasterClientPicksTheSeedAndSendsItByRpc()
    {
        GameManager.IsSinglePlayer = false;
        var go = new GameObject("Randomizer");
        go.AddComponent<PhotonView>();
        var randomizer = go.AddComponent<SeededRandomizer>();
        PhotonNetwork.ConnectUsingSettings("1");
        Engine.RunFrames(2);

        // Before any room exists this client is not the master, so no seed is picked and Seed
        // stays 0.
        randomizer.CreateAndSyncSeed();
        Assert.Equal(0, randomizer.Seed);

        PhotonNetwork.CreateRoom("match", new RoomOptions { MaxPlayers = 2 }, null);
        Engine.Frame();
        randomizer.CreateAndSyncSeed();

        Assert.NotEqual(0, randomizer.Seed);
        var expected = new System.Random(randomizer.Seed);
        // A System.Random made from the same seed gives the same first draw, so every client that
        // receives the seed replays the same sequence.
        Assert.Equal(expected.Next(2, 10000), randomizer.GetInt(2, 10000));
    }

    static EntityModel Unit(int maxHealth, FP lifeTime)
    {
        GameManager.IsSinglePlayer = true;
        var go = new GameObject("Unit");
        go.AddComponent<PhotonView>();
        var entity = go.AddComponent<Entity>();
        EntityModel model = entity.Model = go.AddComponent<EntityModel>();
        model.RootObject = go;
        model.IsGhost = false;
        // An empty field list, so Setup finds no generic data to apply.
        model.GenericData = new SerializableDataCollection { SerializedDataFields = new List<SerializableDataCollection.SerializableDataFieldEntry>() };
        model.Setup(new EntityConfig { MaxHealth = maxHealth, LifeTime = lifeTime, UnitType = UnitType.Ground }, null);
        return model;
    }

    static EntityControlBehaviour_LooseHealth DrainingUnit(int maxHealth, FP lifeTime, out EntityModel model)
    {
        model = Unit(maxHealth, lifeTime);
        var drain = model.gameObject.AddComponent<EntityControlBehaviour_LooseHealth>();
        // One frame lets the new components start before the test calls HandleUpdate by hand.
        drain.Initialize(model, model.gameObject.AddComponent<EntityController>());
        Engine.Frame();
        return drain;
    }

    [Fact]
    public void LooseHealthDrainsMaxHealthOverTheLifeTimeInFixedPoint()
    {
        EntityModel model;
        var drain = DrainingUnit(100, 20, out model);
        // 100 health over 20 s: 5 per second, over 50 updates of 0.02 s.
        for (int i = 0; i < 50; i++) drain.HandleUpdate();
        // Five per second times 1 s (50 updates of 0.02 s) takes 100 down to 95.
        Assert.Equal(95f, model.CurrentHealth.AsFloat(), 3);

        // While the player holds the unit, the health is expected not to drain.
        model.CurrentActionState = EntityActionState.HeldByPlayer;
        drain.HandleUpdate();
        Assert.Equal(95f, model.CurrentHealth.AsFloat(), 3);

        // A lifetime of 0 is expected to mean no drain at all: health stays at 100.
        var endless = DrainingUnit(100, 0, out model);
        endless.HandleUpdate();
        Assert.Equal(100f, model.CurrentHealth.AsFloat());
    }

    [Fact]
    public void ViewIdsComeFromTheSharedSeedWithoutRepeatsAndAreFreedOnKill()
    {
        GameManager.IsSinglePlayer = true;
        new GameObject("Randomizer").AddComponent<SeededRandomizer>().CreateAndSyncSeed();
        PhotonViewIdGenerator.Setup(2, 5);
        var units = new List<Entity>();
        for (int i = 0; i < 3; i++)
        {
            units.Add(Unit(10, 0).OwnEntity);
            units[i].AssignID();
        }
        var ids = units.ConvertAll(u => u.photonView.viewID);
        ids.Sort();
        // The three units get the ids 2, 3 and 4 in some order, with none repeated.
        Assert.Equal(new[] { 2, 3, 4 }, ids);

        int freed = units[1].photonView.viewID;
        // Kill is expected to free the unit's id, so the next unit receives that same id again.
        units[1].Model.Kill();
        Entity next = Unit(10, 0).OwnEntity;
        next.AssignID();
        Assert.Equal(freed, next.photonView.viewID);
    }
}
