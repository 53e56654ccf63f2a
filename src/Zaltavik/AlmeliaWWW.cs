using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Zaltavik
{
    /// <summary>
    /// IAlmeliaHttp over UnityWebRequest. Each call posts its JSON payload to the full URL from a
    /// coroutine on the AlmeliaAPI object, so the callbacks run on the main thread. The server
    /// answers with an HttpResponseObject; code 200 carries the result in data.
    /// </summary>
    public class AlmeliaWWW : IAlmeliaHttp
    {
        private string authKey;

        /// <summary>
        /// False when the last request got no answer from the server.
        /// </summary>
        public static bool LastCallReachedServer { get; private set; }

        public void InitializeHttp()
        {
            authKey = null;
            LastCallReachedServer = true;
        }

        public string GetAuthKey()
        {
            return authKey;
        }

        public void MakeApiCall(RequestContainer reqContainer)
        {
            // The object is gone after a scene change that did not keep it.
            if (AlmeliaAPI.Instance == null)
            {
                AlmeliaAPI.CreateInstance();
            }
            AlmeliaAPI.Instance.StartCoroutine(Post(reqContainer));
        }

        private IEnumerator Post(RequestContainer reqContainer)
        {
            UnityWebRequest www = new UnityWebRequest(reqContainer.FullUrl, "POST");
            www.uploadHandler = new UploadHandlerRaw(reqContainer.Payload);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");

            yield return www.SendWebRequest();

            string error = null;
            Dictionary<string, object> response = null;
            if (www.isNetworkError)
            {
                LastCallReachedServer = false;
                error = www.error;
            }
            else
            {
                LastCallReachedServer = true;
                response = MiniJSON.Json.Deserialize(www.downloadHandler.text) as Dictionary<string, object>;
                if (response == null)
                {
                    error = www.isHttpError ? www.error : "Invalid response from " + reqContainer.ApiEndpoint;
                }
                else if (Convert.ToInt32(response.GetValueOrNull("code")) != 200)
                {
                    error = response.GetValueOrNull("status") as string ?? www.error;
                }
            }
            www.Dispose();

            if (error != null)
            {
                Fail(reqContainer, error);
                yield break;
            }

            object data = response.GetValueOrNull("data");
            reqContainer.JsonResponse = MiniJSON.Json.Serialize(data ?? new Dictionary<string, object>());
            reqContainer.DeserializeResultJson();
            if (reqContainer.ApiResult == null)
            {
                Fail(reqContainer, "Invalid result from " + reqContainer.ApiEndpoint);
                yield break;
            }

            LoginResult login = reqContainer.ApiResult as LoginResult;
            if (login != null && login.success && !string.IsNullOrEmpty(login.sessionTicket))
            {
                authKey = login.sessionTicket;
            }
            reqContainer.InvokeSuccessCallback();
        }

        private static void Fail(RequestContainer reqContainer, string error)
        {
            if (reqContainer.ErrorCallback != null)
            {
                reqContainer.ErrorCallback(error);
            }
            else
            {
                Debug.LogError("[Almelia] " + reqContainer.ApiEndpoint + " failed: " + error);
            }
        }
    }
}
