using System;

using UnityEngine;

namespace Zaltavik
{
    //Basic object for Almelia communication
    public class RequestContainer
    {
        /// <summary>
        /// The endpoint appended to AlmeliaAPISettings.BaseUrl.
        /// </summary>
        public string FullUrl;
        public string ApiEndpoint;

        public byte[] Payload;

        public string JsonResponse;

        /// <summary>
        /// Must run before InvokeSuccessCallback, which casts ApiResult to the requested type.
        /// </summary>
        public Action DeserializeResultJson;
        public AlmeliaResult ApiResult;
        public AlmeliaRequest ApiRequest;
        public object CustomData;
        public AlmeliaAPI.AuthType AuthKey;

        //Utilized to avoid code crashes after UI page has been left
        public Action InvokeSuccessCallback;

        public Action<string> ErrorCallback;
    }

    /// <summary>
    /// Status object returned from API calls.
    /// </summary>
    public class HttpResponseObject
    {
        public int code { get; set; }
        public string status { get; set; }
        public object data { get; set; }
    }
}
