// Stand-in for Unity's UnityWebRequest (UnityEngine.UnityWebRequestModule): real HTTP through
// System.Net.Http.HttpClient on a background task. SendWebRequest hands back an AsyncOperation that
// the engine completes on its own thread, at the start of the first frame after the answer came,
// so coroutines that yield it or poll isDone carry on as in Unity.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; internal set; }
        public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        static readonly List<UnityWebRequestAsyncOperation> pending = new List<UnityWebRequestAsyncOperation>();
        static bool hooked;

        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        Task task;
        CancellationTokenSource cancel;
        byte[] answer;

        public UnityWebRequest(string url, string method) : this(url, method, null, null) { }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null); }

        /// <summary>A form post: postData is URL-encoded and sent as application/x-www-form-urlencoded.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            var body = new UploadHandlerRaw(Encoding.UTF8.GetBytes(System.Net.WebUtility.UrlEncode(postData ?? ""))) { contentType = "application/x-www-form-urlencoded" };
            return new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), body);
        }

        public static UnityWebRequest Put(string uri, string bodyData)
        {
            var body = new UploadHandlerRaw(Encoding.UTF8.GetBytes(bodyData ?? "")) { contentType = "application/octet-stream" };
            return new UnityWebRequest(uri, "PUT", new DownloadHandlerBuffer(), body);
        }

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>Seconds; 0 means no limit.</summary>
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }

        public void SetRequestHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value)); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (task != null) throw new InvalidOperationException("UnityWebRequest has already been sent; create a new one");
            if (!hooked)
            {
                hooked = true;
                Engine.BeforeUpdate += Finish;
            }
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            task = Run(cancel.Token);
            lock (pending) pending.Add(op);
            return op;
        }

        async Task Run(CancellationToken token)
        {
            try
            {
                var message = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler != null)
                {
                    message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                    if (uploadHandler.contentType != null)
                        message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (var h in headers)
                    if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                    {
                        message.Content.Headers.Remove(h.Key);
                        message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                using (HttpResponseMessage response = await client.SendAsync(message, token).ConfigureAwait(false))
                {
                    answer = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    responseCode = (long)response.StatusCode;
                    if ((int)response.StatusCode >= 400)
                    {
                        result = Result.ProtocolError;
                        error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    }
                    else result = Result.Success;
                }
            }
            catch (OperationCanceledException)
            {
                result = Result.ConnectionError;
                error = cancel.IsCancellationRequested && timeout > 0 ? "Request timeout" : "Request aborted";
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.InnerException?.Message ?? e.Message;
            }
        }

        /// <summary>On the engine's thread: hands the answers that came in to their requests.</summary>
        static void Finish()
        {
            UnityWebRequestAsyncOperation[] ready;
            lock (pending)
            {
                ready = pending.FindAll(op => op.webRequest.task.IsCompleted).ToArray();
                pending.RemoveAll(op => op.webRequest.task.IsCompleted);
            }
            foreach (var op in ready)
            {
                UnityWebRequest r = op.webRequest;
                if (r.downloadHandler != null) r.downloadHandler.data = r.answer;
                r.isDone = true;
                try { op.Complete(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public void Abort() { cancel?.Cancel(); }

        public void Dispose() { cancel?.Dispose(); }
    }
}
