// Stand-in for Unity's UnityWebRequest, its handlers and WWW: real HTTP through one shared System.Net.Http client.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking {
    internal static class Http {
        internal static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        internal static string Error(Exception e) => e is OperationCanceledException ? "Request timeout"
            : e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
    }

    public class DownloadHandler {
        byte[] bytes;
        public byte[] data => bytes;
        public string text => bytes == null ? null : Encoding.UTF8.GetString(bytes);
        internal void Receive(byte[] d) => bytes = d;
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler {
        Texture2D tex;
        // A blank texture sized from the downloaded image's header; made on first read (the main thread).
        public Texture2D texture { get { if (tex == null) { tex = new Texture2D(2, 2); tex.LoadImage(data); } return tex; } }
        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation {
        public UnityWebRequest webRequest { get; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        internal void Finish() => SetDone();
    }

    public class UnityWebRequest : IDisposable {
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        byte[] body;
        string contentType;
        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields) => new UnityWebRequest(uri, "POST") {
            downloadHandler = new DownloadHandlerBuffer(),
            contentType = "application/x-www-form-urlencoded",
            body = Encoding.UTF8.GetBytes(string.Join("&", formFields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""))))
        };

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        // The request runs on the thread pool; its results are written before the operation is marked done.
        public UnityWebRequestAsyncOperation SendWebRequest() {
            var op = new UnityWebRequestAsyncOperation(this);
            Task.Run(Run).ContinueWith(_ => op.Finish());
            return op;
        }

        async Task Run() {
            using var cts = new CancellationTokenSource();
            if (timeout > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeout));
            try {
                using var msg = new HttpRequestMessage(new HttpMethod(method), url);
                if (body != null) {
                    msg.Content = new ByteArrayContent(body);
                    msg.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
                }
                foreach (var h in headers)
                    if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value)) msg.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using var resp = await Http.client.SendAsync(msg, cts.Token);
                responseCode = (long)resp.StatusCode;
                downloadHandler?.Receive(await resp.Content.ReadAsByteArrayAsync(cts.Token));
                if (responseCode >= 400) error = $"HTTP/1.1 {responseCode} {resp.ReasonPhrase}";
            } catch (Exception e) {
                isNetworkError = true;
                error = Http.Error(e);
            }
        }

        /// <summary>
        /// Does nothing here; Unity's Dispose frees the native request and its handlers.
        /// </summary>
        public void Dispose() { }
    }

    public static class UnityWebRequestTexture {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }
}

namespace UnityEngine {
    // An http(s) url is fetched in the background (isDone flips when it lands); a local path or
    // file:// url is read at once.
    public class WWW : CustomYieldInstruction, IDisposable {
        readonly string localPath;
        volatile bool done;
        byte[] data;
        AssetBundle bundle;
        public string url { get; }
        public string error { get; private set; }
        public bool isDone => done;
        public byte[] bytes => data ?? new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        /// <summary>
        /// Only a local path gives a bundle; for an http(s) url it stays null, whereas Unity's WWW
        /// builds the bundle from the downloaded bytes.
        /// </summary>
        public AssetBundle assetBundle => bundle ??= localPath == null ? null : AssetBundle.LoadFromFile(localPath);
        public override bool keepWaiting => !done;

        public WWW(string url) {
            this.url = url;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) {
                Task.Run(Fetch);
                return;
            }
            localPath = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
            if (File.Exists(localPath)) data = File.ReadAllBytes(localPath);
            else if (!Directory.Exists(localPath)) error = "Couldn't open file " + localPath;
            done = true;
        }

        async Task Fetch() {
            try {
                using var resp = await Networking.Http.client.GetAsync(url);
                data = await resp.Content.ReadAsByteArrayAsync();
                if (!resp.IsSuccessStatusCode) error = $"{(int)resp.StatusCode} {resp.ReasonPhrase}";
            } catch (Exception e) {
                error = Networking.Http.Error(e);
            }
            done = true;
        }

        /// <summary>
        /// Does nothing here; Unity's Dispose frees the native download.
        /// </summary>
        public void Dispose() { }
    }
}
