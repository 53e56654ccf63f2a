using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// We need to syncronize the randomizer, since we use a list clients which will difference sometimes.
/// To do that we sync the seed of the randomizer. Since we want to account for random desync, we need a "new randomizer"-solution:
/// We create a new randomizer after a sync of entities. This way we can garantuee that random entities will spawn on the same positions on every client
/// </summary>
public class SeededRandomizer : Photon.PunBehaviour
{
    public static SeededRandomizer Instance;

    /// <summary>
    /// Static, so all GetInt callers share one sequence. It stays null until SyncRandomSeed has
    /// run.
    /// </summary>
    static System.Random RandomInstance;

    public int Seed;

    void Awake()
    {
        SeededRandomizer.Instance = this;
    }

    public void OnPhotonSerializeView(PhotonStream steam, PhotonMessageInfo info)
    {

    }

    public void CreateAndSyncSeed()
    {
        // Only the master client (or a single-player game) picks the seed. Everyone else receives
        // it through the RPC.
        if (PhotonNetwork.isMasterClient || GameManager.IsSinglePlayer)
        {
            int seed = GetRandomizerSeed();
            SyncRandomizerSeed(seed);
        }
    }

    int GetRandomizerSeed()
    {
        // Whole seconds since the Unix epoch, cast to int.
        int seed = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        return seed;
    }

    void SyncRandomizerSeed(int seed)
    {
        if (GameManager.IsMultiplayer)
        {
            // PhotonTargets.All also runs the RPC on the sender, so the master client reseeds from
            // the same value as everyone else.
            photonView.RPC("SyncRandomSeed", PhotonTargets.All, seed);
        }
        else
        {
            SyncRandomSeed(seed);
        }
    }

    [PunRPC]
    void SyncRandomSeed(int syncedSeed)
    {
        Seed = syncedSeed;
        // Each sync creates a new Random. Clients that had drifted apart line up again after this
        // point.
        RandomInstance = new System.Random(Seed);

        Debug.Log("Setting seed : " + syncedSeed);
    }

    public int GetInt(int min, int max)
    {
        // max is exclusive, as in System.Random.Next.
        return RandomInstance.Next(min, max);
    }
}
