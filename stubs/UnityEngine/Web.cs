// Stand-in for Unity's WWW, WWWForm and UnityEngine.Networking.UnityWebRequest: the request really goes out through
// HttpClient (or reads the file for file:// and plain paths); isDone turns true when the answer is in, which a
// coroutine waits for by yielding the request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, byte[] data, string file, string mime)> fields = new List<(string, byte[], string, string)>();
        bool binary;
        public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            binary = true;
            fields.Add((fieldName, contents, fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
        }
        const string Boundary = "----StandInFormBoundary";
        public Dictionary<string, string> headers => new Dictionary<string, string>
            { ["Content-Type"] = binary ? "multipart/form-data; boundary=" + Boundary : "application/x-www-form-urlencoded" };
        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                if (!binary)
                {
                    var s = string.Join("&", fields.ConvertAll(f => WWW.EscapeURL(f.name) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(f.data))));
                    return Encoding.UTF8.GetBytes(s);
                }
                foreach (var f in fields)
                {
                    var head = "--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"" + (f.file != null ? "; filename=\"" + f.file + "\"\r\nContent-Type: " + f.mime : "") + "\r\n\r\n";
                    var hb = Encoding.UTF8.GetBytes(head); ms.Write(hb, 0, hb.Length); ms.Write(f.data, 0, f.data.Length); ms.Write(new byte[] { 13, 10 }, 0, 2);
                }
                var end = Encoding.UTF8.GetBytes("--" + Boundary + "--\r\n"); ms.Write(end, 0, end.Length);
                return ms.ToArray();
            }
        }
    }

    /// <summary>One HTTP exchange on HttpClient, shared by WWW and UnityWebRequest.</summary>
    internal sealed class WebExchange
    {
        static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        public volatile bool done;
        public byte[] body = new byte[0];
        public string error;
        public long status;
        public Dictionary<string, string> responseHeaders = new Dictionary<string, string>();

        public WebExchange(string url, string method, byte[] postData, Dictionary<string, string> headers, int timeoutSeconds)
        {
            if (url.StartsWith("file://") || (!url.Contains("://") && url.Length > 0))
            {
                try { body = File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url); status = 200; }
                catch (Exception e) { error = "Couldn't open file " + url + ": " + e.Message; }
                done = true;
                return;
            }
            Task.Run(async () =>
            {
                try
                {
                    var req = new HttpRequestMessage(new HttpMethod(method), url);
                    string contentType = null;
                    if (headers != null)
                        foreach (var h in headers)
                            if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                            else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    if (postData != null)
                    {
                        req.Content = new ByteArrayContent(postData);
                        req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
                    }
                    using var cts = new System.Threading.CancellationTokenSource(timeoutSeconds > 0 ? TimeSpan.FromSeconds(timeoutSeconds) : TimeSpan.FromSeconds(100));
                    using var resp = await client.SendAsync(req, cts.Token);
                    body = await resp.Content.ReadAsByteArrayAsync();
                    status = (long)resp.StatusCode;
                    foreach (var h in resp.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                    foreach (var h in resp.Content.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                    if (status >= 400) error = status + " " + resp.ReasonPhrase;
                }
                catch (OperationCanceledException) { error = "Request timeout"; }
                catch (Exception e) { error = e.InnerException?.Message ?? e.Message; }
                finally { done = true; }
            });
        }
        public string text
        {
            get
            {
                int skip = body.Length >= 3 && body[0] == 0xEF && body[1] == 0xBB && body[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(body, skip, body.Length - skip);
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly WebExchange x;
        public readonly string url;
        public WWW(string url) { this.url = url; x = new WebExchange(url, "GET", null, null, 0); }
        public WWW(string url, WWWForm form) { this.url = url; x = new WebExchange(url, "POST", form.data, form.headers, 0); }
        public WWW(string url, byte[] postData) { this.url = url; x = new WebExchange(url, postData == null ? "GET" : "POST", postData, null, 0); }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) { this.url = url; x = new WebExchange(url, postData == null ? "GET" : "POST", postData, headers, 0); }
        public override bool keepWaiting => !x.done;
        public bool isDone => x.done;
        public float progress => x.done ? 1 : 0;
        public string error => x.done ? x.error : null;
        public string text => x.done ? x.text : "";
        public byte[] bytes => x.done ? x.body : new byte[0];
        public Dictionary<string, string> responseHeaders => x.responseHeaders;
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public AssetBundle assetBundle => null;
        public AudioClip GetAudioClip(bool threeD = false) => new AudioClip();
        public void Dispose() { }
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
        public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s);
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] received = new byte[0];
        public byte[] data => received;
        public string text
        {
            get
            {
                int skip = received.Length >= 3 && received[0] == 0xEF && received[1] == 0xBB && received[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(received, skip, received.Length - skip);
            }
        }
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler : IDisposable { internal byte[] payload; public byte[] data => payload; public string contentType; public void Dispose() { } }
    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { payload = data; } }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;
        public UnityWebRequest webRequest => request;
        public override bool isDone { get => request.isDone; internal set { } }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";
        public string url, method;
        public int timeout;
        public DownloadHandler downloadHandler;
        public UploadHandler uploadHandler;
        public bool chunkedTransfer;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        WebExchange x;

        public UnityWebRequest() { method = kHttpVerbGET; }
        public UnityWebRequest(string url) : this() { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Post(string url, WWWForm form)
        {
            var r = new UnityWebRequest(url, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(form.data));
            foreach (var h in form.headers) r.SetRequestHeader(h.Key, h.Value);
            return r;
        }
        public static UnityWebRequest Post(string url, string postData)
        {
            var r = new UnityWebRequest(url, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(WWW.EscapeURL(postData ?? ""))));
            r.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            return r;
        }

        public void SetRequestHeader(string name, string value) => headers[name] = value;
        public string GetResponseHeader(string name) => x != null && x.responseHeaders.TryGetValue(name.ToUpperInvariant(), out var v) ? v : null;
        public Dictionary<string, string> GetResponseHeaders() => x?.responseHeaders;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            x = new WebExchange(url, method, uploadHandler?.payload, headers, timeout);
            return new UnityWebRequestAsyncOperation { request = this };
        }
        public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        public bool isDone
        {
            get
            {
                if (x == null || !x.done) return false;
                if (downloadHandler != null && !downloadHandler.isDone) { downloadHandler.received = x.body; downloadHandler.isDone = true; }
                return true;
            }
        }
        public string error => isDone ? x.error : null;
        public long responseCode => isDone ? x.status : -1;
        public bool isNetworkError => isDone && x.error != null && x.status == 0;
        public bool isHttpError => isDone && x.status >= 400;
        public float downloadProgress => isDone ? 1 : 0;
        public float uploadProgress => isDone ? 1 : 0;
        public ulong downloadedBytes => isDone ? (ulong)x.body.Length : 0;
        public void Abort() { }
        public void Dispose() { }
    }
}

namespace UnityEngine.UI
{
    // uGUI's namespace: the game imports it; the UI itself is NGUI.
    public class Graphic : MonoBehaviour { public Color color = Color.white; }
}

namespace UnityEngine.Assertions.Must
{
    // Imported by GlobalNotification; it calls none of Unity's Must* assertions.
    public static class MustExtensions { }
}
