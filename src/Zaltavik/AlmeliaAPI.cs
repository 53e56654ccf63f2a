/*
 * Static entry point for backend calls, backed by a scene singleton component. MakeApiCall sets up
 * one shared HTTP layer (an AlmeliaWWW) on first use. It then builds a RequestContainer holding
 * the full URL, the request serialized to UTF-8 JSON bytes and the caller's callbacks, and hands
 * the container to that layer. The container carries two closures for later: one turns
 * JsonResponse into the typed result and one passes that result to the caller. For login-session
 * calls, the HTTP layer's auth key is written onto the request before it is serialized.
 */
using System;
using System.Text;
using UnityEngine;

namespace Zaltavik
{
    public class AlmeliaAPI : MonoBehaviour
    {
        private static IAlmeliaHttp httpInstance;

        public static AlmeliaAPI Instance { get; set; }

        public enum AuthType
        {
            None,
            LoginSession,
        }

        public void Awake()
        {
            // Keeps this component, and so the Instance it backs, alive across scene loads.
            DontDestroyOnLoad(this);
        }

        public static void InitializeHttp()
        {
            // Only the first call creates the HTTP layer and the singleton. Every later call
            // returns here, so MakeApiCall can call this on each request at no cost.
            if (httpInstance != null) { return; }
            httpInstance = new AlmeliaWWW();
            httpInstance.InitializeHttp();
            CreateInstance();
        }


        public static void MakeApiCall<TResult>(string apiEndpoint,  AlmeliaRequest request, AuthType authType, Action<TResult> resultCallback, Action<string> errorCallback) where TResult : AlmeliaResult, new()
        {
            InitializeHttp();

            RequestContainer reqContainer = new RequestContainer();
            reqContainer.ApiEndpoint = apiEndpoint;
            reqContainer.FullUrl = AlmeliaAPISettings.GetFullUrl(apiEndpoint);
            reqContainer.AuthKey = authType;
            reqContainer.ApiRequest = request;

            if (authType == AuthType.LoginSession)
            {
                // Set before serialization below, so the ticket becomes part of the payload. Other
                // auth types leave whatever sessionTicket the caller put on the request.
                request.sessionTicket = httpInstance.GetAuthKey();
            }

            string json = JsonWrapper.SerializeObject(request);
            reqContainer.Payload = Encoding.UTF8.GetBytes(json);
            reqContainer.ErrorCallback = errorCallback;
            reqContainer.DeserializeResultJson = () =>
            {
                // Captures TResult so the HTTP layer can deserialize without knowing the type.
                // InvokeSuccessCallback casts ApiResult back to TResult, so it depends on this
                // having filled ApiResult first.
                reqContainer.ApiResult = JsonWrapper.DeserializeObject<TResult>(reqContainer.JsonResponse, Util.ApiSerializerStrategy);
            };
            reqContainer.InvokeSuccessCallback = () =>
            {
                if (resultCallback != null)
                {
                    resultCallback((TResult)reqContainer.ApiResult);
                }
                return;
            };
            httpInstance.MakeApiCall(reqContainer);
        }


        /// <summary>
        /// Reuses a AlmeliaAPI already in the scene before creating a new GameObject.
        /// </summary>
        public static void CreateInstance()
        {
            // Once Instance is set, later calls do nothing, so this path creates at most one
            // GameObject.
            if (Instance == null)
            {
                Instance = (AlmeliaAPI)FindObjectOfType(typeof(AlmeliaAPI));
                if (Instance == null)
                {
                    GameObject gameObject = new GameObject(typeof(AlmeliaAPI).Name);
                    Instance = gameObject.AddComponent<AlmeliaAPI>();
                }
            }
        }
    }
}
