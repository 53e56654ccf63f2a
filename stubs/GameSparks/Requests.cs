// Stand-in for the GameSparks SDK's event request (GameSparks.Api.Requests.LogEventRequest) and its
// response: the event and its attributes are posted as JSON to the game's server stand-in
// (stubs/Server, endpoint "LogEvent"), which records it. The address is GameSparksSettings.ServerUrl.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class LogEventRequest
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        string eventKey;
        readonly Dictionary<string, object> attributes = new Dictionary<string, object>();

        public LogEventRequest SetEventKey(string key)
        {
            eventKey = key;
            return this;
        }

        public LogEventRequest SetEventAttribute(string key, string value) { attributes[key] = value; return this; }
        public LogEventRequest SetEventAttribute(string key, long value) { attributes[key] = value; return this; }
        public LogEventRequest SetEventAttribute(string key, double value) { attributes[key] = value; return this; }
        public LogEventRequest SetEventAttribute(string key, GSData value) { attributes[key] = value == null ? null : value.BaseData; return this; }

        /// <summary>Sends the event and calls back with the server's answer once it has come.</summary>
        public void Send(Action<LogEventResponse> callback)
        {
            var body = new Dictionary<string, object> { { "eventKey", eventKey }, { "attributes", attributes } };
            string json = MiniJSON.Json.Serialize(body);
            LogEventResponse response;
            try
            {
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                // The GameSparks SDK sends over its own connection and calls back later. This stub
                // instead blocks the calling thread on the HTTP post and read, for up to the
                // client's 10-second timeout, and runs the callback before Send returns. A failed
                // status or an unparsable reply becomes a response whose Errors holds the message.
                HttpResponseMessage answer = client.PostAsync(GameSparksSettings.ServerUrl + "LogEvent", content).GetAwaiter().GetResult();
                string text = answer.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                var reply = MiniJSON.Json.Deserialize(text) as Dictionary<string, object>;
                if (answer.IsSuccessStatusCode && reply != null)
                {
                    response = new LogEventResponse(null, reply.TryGetValue("data", out object data) ? data as Dictionary<string, object> : null);
                }
                else
                {
                    response = LogEventResponse.Failed("HTTP " + (int)answer.StatusCode + " " + text);
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException)
            {
                response = LogEventResponse.Failed(e.Message);
            }
            callback?.Invoke(response);
        }
    }
}

namespace GameSparks.Api.Responses
{
    public class LogEventResponse
    {
        internal LogEventResponse(GSData errors, Dictionary<string, object> scriptData)
        {
            Errors = errors;
            ScriptData = new GSData(scriptData);
        }

        internal static LogEventResponse Failed(string message)
        {
            return new LogEventResponse(new GSData(new Dictionary<string, object> { { "error", message } }), null);
        }

        public bool HasErrors => Errors != null;

        public GSData Errors { get; }

        public GSData ScriptData { get; }
    }
}
