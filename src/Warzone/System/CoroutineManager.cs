using UnityEngine;
using System.Collections;

namespace Warzone.System
{
    /// <summary>
    /// Singleton to run coroutines without having to attach it to an object
    /// </summary>
    public class CoroutineManager : MonoBehaviour
    {
        private static CoroutineManager _instance;

        public static CoroutineManager Instance { get { return _instance; } }

        // Awake is called when the script instance is being loaded.
        void Awake()
        {
            _instance = this;
        }

        public Coroutine RunCoroutine(IEnumerator routine)
        {
            // The coroutine lives on this component, so it stops when this object is disabled or
            // destroyed.
            return StartCoroutine(routine);
        }
    }
}
