// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity engine): sends through HttpClient (file:// and plain paths read from disk;
// hosts named in the TALNETO_HOST_MAP setting go to the stand-in it names).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbCREATE = "CREATE", kHttpVerbDELETE = "DELETE";
        private static readonly HttpClient s_Client = new HttpClient();
        private readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> m_ResponseHeaders;
        private CancellationTokenSource m_Cancel;
        private UnityWebRequestAsyncOperation m_Operation;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(Uri uri) { url = uri?.OriginalString; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public Uri uri { get => new Uri(url); set => url = value?.OriginalString; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }
        public bool isModifiable => m_Operation == null;
        public float downloadProgress { get; private set; } = -1f;
        public float uploadProgress { get; private set; } = -1f;
        public ulong downloadedBytes { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Get(Uri uri) => Get(uri.OriginalString);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);
        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData));

        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? string.Empty)));
            r.uploadHandler.contentType = contentType;
            return r;
        }


        public void SetRequestHeader(string name, string value)
        {
            if (!isModifiable) throw new InvalidOperationException("UnityWebRequest has already been sent; its request headers cannot be altered");
            m_RequestHeaders[name] = value;
        }

        public string GetRequestHeader(string name) => m_RequestHeaders.TryGetValue(name, out var v) ? v : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            m_Operation = new UnityWebRequestAsyncOperation { webRequest = this };
            m_Cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            downloadProgress = 0f;
            uploadProgress = 0f;
            // The operation completes through the synchronization context that is current when the
            // request is sent. With no context, isDone and the completion run on a thread-pool
            // thread, while Unity always completes requests on the main thread.
            var context = SynchronizationContext.Current;
            Task.Run(Run).ContinueWith(_ =>
            {
                isDone = true;
                if (context != null) context.Post(__ => m_Operation.Complete(), null); else m_Operation.Complete();
            });
            return m_Operation;
        }

        private async Task Run()
        {
            try
            {
                var path = LocalPath(url);
                if (path != null)
                {
                    if (!File.Exists(path)) { Fail(Result.ConnectionError, "Cannot connect to destination host"); return; }
                    responseCode = 200;
                    Receive(await File.ReadAllBytesAsync(path, m_Cancel.Token));
                    return;
                }

                using var message = new HttpRequestMessage(new HttpMethod(method), Routed(url));
                if (uploadHandler?.data != null)
                {
                    message.Content = new ByteArrayContent(uploadHandler.data);
                    var type = GetRequestHeader("Content-Type") ?? uploadHandler.contentType ?? "application/octet-stream";
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", type);
                }
                foreach (var h in m_RequestHeaders)
                {
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
                    if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value)) message.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                // Upload progress jumps straight to 1 before the request goes out, while Unity
                // raises it as the body is sent.
                uploadProgress = 1f;
                using var response = await s_Client.SendAsync(message, m_Cancel.Token);
                responseCode = (long)response.StatusCode;
                m_ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var h in response.Headers) m_ResponseHeaders[h.Key] = string.Join(", ", h.Value);
                foreach (var h in response.Content.Headers) m_ResponseHeaders[h.Key] = string.Join(", ", h.Value);
                var body = await response.Content.ReadAsByteArrayAsync(m_Cancel.Token);
                if (responseCode >= 400)
                {
                    downloadHandler?.Receive(body, this);
                    downloadedBytes = (ulong)body.Length;
                    downloadProgress = 1f;
                    Fail(Result.ProtocolError, $"HTTP/1.1 {responseCode} {response.ReasonPhrase}");
                    return;
                }
                Receive(body);
            }
            catch (OperationCanceledException)
            {
                Fail(Result.ConnectionError, m_Cancel.IsCancellationRequested && timeout > 0 && !m_Aborted ? "Request timeout" : "Request aborted");
            }
            catch (Exception e)
            {
                Fail(Result.ConnectionError, e is HttpRequestException ? "Cannot connect to destination host" : e.Message);
            }
        }

        private bool m_Aborted;

        private void Receive(byte[] body)
        {
            downloadedBytes = (ulong)body.Length;
            try
            {
                downloadHandler?.Receive(body, this);
                result = Result.Success;
            }
            catch (Exception e)
            {
                Fail(Result.DataProcessingError, e.Message);
            }
            // Download progress goes from 0 straight to 1 once the whole body has been read, while
            // Unity raises it as bytes arrive.
            downloadProgress = 1f;
        }

        private void Fail(Result r, string message)
        {
            result = r;
            error = message;
            if (downloadProgress < 1f) downloadProgress = 1f;
        }

        // The setting TALNETO_HOST_MAP ("host=http://127.0.0.1:port,...") sends a host's requests to a stand-in on this machine.
        private static string Routed(string url)
        {
            var map = Environment.GetEnvironmentVariable("TALNETO_HOST_MAP");
            if (string.IsNullOrEmpty(map) || !Uri.TryCreate(url, UriKind.Absolute, out var u)) return url;
            foreach (var entry in map.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var i = entry.IndexOf('=');
                if (i > 0 && string.Equals(entry.Substring(0, i), u.Host, StringComparison.OrdinalIgnoreCase)) return entry.Substring(i + 1).TrimEnd('/') + u.PathAndQuery;
            }
            return url;
        }

        private static string LocalPath(string url)
        {
            if (string.IsNullOrEmpty(url)) return null;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                return Uri.TryCreate(url, UriKind.Absolute, out var u) ? u.LocalPath : url.Substring(7);
            return url.Contains("://") ? null : url;
        }

        public void Abort()
        {
            m_Aborted = true;
            m_Cancel?.Cancel();
        }

        public void Dispose()
        {
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }
    }
}
