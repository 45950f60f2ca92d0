// Stand-in for the Unity engine: UnityWebRequest over HttpClient. Requests run off the main thread and complete on
// the frame loop (Engine.Post), so coroutines and observers see the result on the main thread. Only this machine
// (127.0.0.1 / localhost) is contacted; other hosts fail as unreachable.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient _client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        /// <summary>
        /// Cancelled by the timeout and by Dispose; Dispose does not dispose the handlers, unlike
        /// Unity by default.
        /// </summary>
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private UnityWebRequestAsyncOperation _operation;

        public UnityWebRequest() : this(null, "GET", null, null) { }
        public UnityWebRequest(string url) : this(url, "GET", null, null) { }
        public UnityWebRequest(string url, string method) : this(url, method, null, null) { }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        /// <summary>Seconds; 0 waits without limit.</summary>
        public int timeout { get; set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);

        public void SetRequestHeader(string name, string value)
        {
            if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its headers cannot be changed");
            _headers[name] = value;
        }

        /// <summary>The pre-2017.2 name of SendWebRequest.</summary>
        public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; it cannot be sent again");
            _operation = new UnityWebRequestAsyncOperation(this);
            byte[] cached = downloadHandler?.FromCache(url);
            if (cached != null)
            {
                Engine.Post(() => Complete(200, cached, null, null));
                return _operation;
            }
            if (timeout > 0) _cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            Engine.BeginWork();
            Task.Run(Fetch);
            return _operation;
        }

        private async Task Fetch()
        {
            long code = 0;
            byte[] body = null;
            string failure = null, status = null;
            try
            {
                if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != "http" && uri.Scheme != "https")) failure = "Malformed URL";
                else if (!uri.IsLoopback) failure = "Cannot resolve destination host";
                else
                {
                    using var message = new HttpRequestMessage(new HttpMethod(method ?? "GET"), uri);
                    if (uploadHandler != null)
                    {
                        message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                        message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                    }
                    foreach (var h in _headers)
                        if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                        {
                            message.Content.Headers.Remove(h.Key);
                            message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    // A request cancelled by Dispose also reports "Request timeout", whereas Unity
                    // reports an aborted request.
                    using var response = await _client.SendAsync(message, _cancel.Token);
                    body = await response.Content.ReadAsByteArrayAsync(_cancel.Token);
                    code = (long)response.StatusCode;
                    status = "HTTP/1.1 " + code + " " + response.ReasonPhrase;
                }
            }
            catch (OperationCanceledException) { failure = "Request timeout"; }
            catch (HttpRequestException) { failure = "Cannot connect to destination host"; }
            finally
            {
                Engine.Post(() => Complete(code, body, failure, status));
                Engine.EndWork();
            }
        }

        private void Complete(long code, byte[] body, string failure, string status)
        {
            responseCode = code;
            isNetworkError = failure != null;
            error = failure ?? (code >= 400 ? status : null);
            if (failure == null && downloadHandler != null)
            {
                string failed = downloadHandler.Receive(body, url);
                if (error == null) error = failed;
            }
            isDone = true;
            _operation.Complete();
        }

        /// <summary>Cancels a request still in flight.</summary>
        public void Dispose() => _cancel.Cancel();
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public UnityWebRequest webRequest { get; }
    }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
        /// <summary>Sent as Content-Type unless the request sets that header.</summary>
        public string contentType { get; set; } = "application/octet-stream";
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}
