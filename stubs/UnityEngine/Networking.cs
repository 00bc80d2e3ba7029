// Stand-in for Unity's UnityEngine.Networking (UnityWebRequest and its handlers) and WWW: real HTTP through System.Net.Http.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Work that the player loop finishes at the start of the next frame (downloads, bundle loads).
    internal static class NextFrame
    {
        private static readonly List<(int frame, Action action)> s_Work = new List<(int, Action)>();

        static NextFrame() { PlayerLoop.EarlyUpdate += Run; }

        internal static void Do(Action action) => s_Work.Add((Time.frameCount + 1, action));

        private static void Run()
        {
            foreach (var w in s_Work.ToArray())
                if (w.frame <= Time.frameCount) { s_Work.Remove(w); w.action(); }
        }
    }

    // HTTP with System.Net.Http; UNITY_WEB_SERVER (http://127.0.0.1:PORT) takes every request, with the URL's path and query.
    // A URL without http(s) is a file path (or file://) and is read from disk.
    internal static class WebTransport
    {
        internal const int TimeoutSeconds = 30;
        /// <summary>
        /// Every request times out after 30 seconds, and this stub has no timeout property. In
        /// Unity, UnityWebRequest.timeout defaults to 0, which means no timeout.
        /// </summary>
        private static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(TimeoutSeconds) };

        internal sealed class Response
        {
            public long code;
            public byte[] data = new byte[0];
            public string error;
            public bool connectionError;
        }

        internal static string Route(string url)
        {
            string server = Environment.GetEnvironmentVariable("UNITY_WEB_SERVER");
            if (string.IsNullOrEmpty(server) || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || (uri.Scheme != "http" && uri.Scheme != "https")) return url;
            return server.TrimEnd('/') + uri.PathAndQuery;
        }

        internal static async Task<Response> Send(string url, string method, byte[] body, Dictionary<string, string> headers, CancellationToken cancel)
        {
            var r = new Response();
            try
            {
                string routed = Route(url);
                if (!routed.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !routed.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = routed.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(routed).LocalPath : routed;
                    if (!File.Exists(path)) { r.connectionError = true; r.error = "Cannot connect to destination host"; return r; }
                    r.data = await File.ReadAllBytesAsync(path, cancel);
                    r.code = 0;
                    return r;
                }
                using var request = new HttpRequestMessage(new HttpMethod(method), routed);
                if (body != null) request.Content = new ByteArrayContent(body);
                if (headers != null)
                    foreach (var h in headers)
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                using var response = await s_Client.SendAsync(request, cancel);
                r.code = (long)response.StatusCode;
                r.data = await response.Content.ReadAsByteArrayAsync(cancel);
                if (!response.IsSuccessStatusCode) r.error = "HTTP/1.1 " + r.code + " " + response.ReasonPhrase;
            }
            catch (OperationCanceledException) when (cancel.IsCancellationRequested) { r.connectionError = true; r.error = "Request aborted"; }
            catch (TaskCanceledException) { r.connectionError = true; r.error = "Request timeout"; }
            catch (Exception e) when (e is HttpRequestException || e is IOException || e is UriFormatException || e is InvalidOperationException)
            {
                r.connectionError = true;
                r.error = "Cannot connect to destination host";
            }
            return r;
        }
    }

    // Sends a request when made; finished a frame later. yield return www waits for it.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly Networking.UnityWebRequest m_Request;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Request = new Networking.UnityWebRequest(url, postData != null ? "POST" : "GET") { downloadHandler = new Networking.DownloadHandlerBuffer() };
            m_Request.m_Body = postData;
            if (headers != null) foreach (var h in headers) m_Request.SetRequestHeader(h.Key, h.Value);
            m_Request.SendWebRequest();
        }
        public bool isDone => m_Request.isDone;
        public override bool keepWaiting => !isDone;
        public string error => isDone && m_Request.error != null ? m_Request.error.Replace("HTTP/1.1 ", "") : null;
        public string text => isDone ? m_Request.downloadHandler.text : "";
        public void Dispose() => m_Request.Dispose();
    }

    public class WWWForm
    {
        private readonly StringBuilder m_Data = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (m_Data.Length > 0) m_Data.Append('&');
            m_Data.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(m_Data.ToString());
        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        internal byte[] m_Body;
        private readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private UnityWebRequestAsyncOperation m_Operation;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get; private set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        /// <summary>
        /// This jumps from 0 to 1 on completion, whereas Unity reports the fraction received while
        /// the download is under way.
        /// </summary>
        public float downloadProgress => isDone ? 1f : 0f;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        public void SetRequestHeader(string name, string value) => m_Headers[name] = value;

        // The transfer runs in the background; the frame after this one waits for it (up to the timeout) and finishes it.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns the first operation, where Unity throws
            // InvalidOperationException for a request that has already been sent.
            if (m_Operation != null) return m_Operation;
            m_Operation = new UnityWebRequestAsyncOperation(this);
            var task = WebTransport.Send(url, method, m_Body, m_Headers, m_Cancel.Token);
            NextFrame.Do(() =>
            {
                if (isDone) return;
                // The result is collected at the start of the next frame by blocking the main
                // thread on the transfer for up to 31 seconds, so a slow request stalls that
                // frame. In Unity the request completes in the background over as many frames as
                // it takes.
                if (!task.Wait(TimeSpan.FromSeconds(WebTransport.TimeoutSeconds + 1))) { Finish(new WebTransport.Response { connectionError = true, error = "Request timeout" }); return; }
                Finish(task.Result);
            });
            return m_Operation;
        }

        private void Finish(WebTransport.Response r)
        {
            error = r.error;
            result = r.connectionError ? Result.ConnectionError : r.error != null ? Result.ProtocolError : Result.Success;
            if (downloadHandler != null)
            {
                downloadHandler.m_Data = r.data;
                if (result == Result.Success && !downloadHandler.Receive()) { result = Result.DataProcessingError; error = downloadHandler.error; }
            }
            isDone = true;
            m_Operation.Complete();
        }

        public void Abort()
        {
            if (isDone) return;
            m_Cancel.Cancel();
            if (m_Operation != null) Finish(new WebTransport.Response { connectionError = true, error = "Request aborted" });
        }

        public void Dispose()
        {
            if (!isDone) m_Cancel.Cancel();
            downloadHandler?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { }
    }

    public abstract class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data => m_Data;
        public string text => m_Data == null ? "" : Encoding.UTF8.GetString(m_Data);
        public string error { get; protected set; }
        // Turns the received bytes into the handler's content; false when they are not that content.
        internal virtual bool Receive() => true;
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }
        internal override bool Receive()
        {
            texture = new Texture2D(2, 2);
            if (texture.LoadImage(m_Data)) return true;
            error = "Failed to decode texture";
            return false;
        }
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        public AssetBundle assetBundle { get; private set; }
        internal override bool Receive()
        {
            assetBundle = AssetBundle.LoadFromMemory(m_Data);
            if (assetBundle != null) return true;
            error = "Data is not an asset bundle";
            return false;
        }
        public static AssetBundle GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAssetBundle)?.assetBundle;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) => GetAssetBundle(uri, 0, 0);
        /// <summary>
        /// The version and crc are ignored here. Unity uses them for the cache lookup and to check
        /// the downloaded bundle's checksum.
        /// </summary>
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle() };
    }
}
