/*
 * Extends Unity's networking manager so that the game's entity prefabs can be spawned over the
 * network and found by unit name. When an instance wakes, it marks the game as not single player
 * and exposes itself through Instance. CopyEntityPool must run before GetPrefab. It takes the
 * level's name-to-prefab pool and registers every prefab as spawnable. The lifecycle overrides
 * keep the base behaviour and only add log lines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class AlmeliaNetworkManager : NetworkManager
{
    public Dictionary<string, GameObject> EntityPool;

    /// <summary>
    /// Stays true until a manager instance runs Awake, so any code that reads it before then treats
    /// the game as single player.
    /// </summary>
    public static bool IsSinglePlayer = true;
    public static AlmeliaNetworkManager Instance { get; private set; }

    void Awake()
    {
        IsSinglePlayer = false;
        Instance = this;
    }

    public void CopyEntityPool()
    {
        this.EntityPool = Level.Instance.EntityPool;
        foreach (GameObject go in this.EntityPool.Values)
        {
            spawnPrefabs.Add(go);
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public GameObject GetPrefab(String unitName)
    {
        // An unknown unit name throws here. If no registered prefab has the same name, the Find
        // below returns null.
        GameObject prefab = EntityPool[unitName];

        return spawnPrefabs.Find(y => y.name == prefab.name);
    }

    #region Overrides
    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        base.OnServerAddPlayer(conn, playerControllerId);
        Debug.Log("OnServerAddPlayer");

    }


    public override void OnClientConnect(NetworkConnection conn)
    {
        base.OnClientConnect(conn);
        Debug.Log("OnClientConnect");
    }

    public override void OnClientSceneChanged(NetworkConnection conn)
    {
        base.OnClientSceneChanged(conn);
    }

    public override void OnStartClient(NetworkClient client)
    {
        base.OnStartClient(client);
        Debug.Log("OnStartClient");
    }

    public override void OnStopClient()
    {
        base.OnStopClient();
        Debug.Log("OnStopClient");

    }

    public override void OnStartHost()
    {
        base.OnStartHost();
        Debug.Log("OnStartHost");

    }

    public override void OnStopHost()
    {
        base.OnStopHost();
        Debug.Log("OnStopHost");
    }

    public override void OnStartServer()
    {
        base.OnStartServer();
        Debug.Log("OnStartServer");
    }

    public override void OnStopServer()
    {
        base.OnStopServer();
        Debug.Log("OnStopServer");
    }

    #endregion
}
