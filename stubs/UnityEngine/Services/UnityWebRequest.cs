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
        /// <summary>
        /// Does nothing here, unlike Unity, whose handlers release their native buffers on Dispose;
        /// these hold only a managed array, and DownloadHandler.Dispose below is empty in the same
        /// way.
        /// </summary>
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
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        static readonly List<UnityWebRequestAsyncOperation> pending = new List<UnityWebRequestAsyncOperation>();
        static bool hooked;

        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        Task task;
        byte[] answer;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        /// <summary>No answer came: the server could not be reached, or the request was disposed of.</summary>
        public bool isNetworkError { get; private set; }
        /// <summary>The server answered with an HTTP error status (400 or above).</summary>
        public bool isHttpError { get; private set; }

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
            task = Run(cancel.Token);
            lock (pending) pending.Add(op);
            return op;
        }

        async Task Run(CancellationToken token)
        {
            try
            {
                var message = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler != null) message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                foreach (var h in headers)
                    if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                        message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using (HttpResponseMessage response = await client.SendAsync(message, token).ConfigureAwait(false))
                {
                    answer = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if ((int)response.StatusCode >= 400)
                    {
                        isHttpError = true;
                        error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                isNetworkError = true;
                error = "Request aborted";
            }
            catch (Exception e)
            {
                isNetworkError = true;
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
                foreach (var op in ready) pending.Remove(op);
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

        /// <summary>A request still under way is aborted.</summary>
        public void Dispose() { cancel.Cancel(); }
    }
}
