// Stand-in for Unity's old multiplayer API, UNET's NetworkManager (UnityEngine.Networking, HLAPI):
// no networking at all. The game's AlmeliaNetworkManager derives from it and overrides its
// callbacks, which do nothing here: the game plays over Photon, and a game server is not rebuilt.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class NetworkConnection { }

    public class NetworkClient { }

    public class NetworkManager : MonoBehaviour
    {
        /// <summary>Prefabs that may be spawned over the network.</summary>
        public List<GameObject> spawnPrefabs = new List<GameObject>();

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId) { }
        public virtual void OnClientConnect(NetworkConnection conn) { }
        public virtual void OnClientSceneChanged(NetworkConnection conn) { }
        public virtual void OnStartClient(NetworkClient client) { }
        public virtual void OnStopClient() { }
        public virtual void OnStartHost() { }
        public virtual void OnStopHost() { }
        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
    }
}
