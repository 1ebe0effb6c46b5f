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
        readonly List<(string name, string value)> fields = new List<(string, string)>();
        public void AddField(string fieldName, string value) => fields.Add((fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.ConvertAll(f => WWW.EscapeURL(f.name) + "=" + WWW.EscapeURL(f.value))));
    }

    /// <summary>One HTTP exchange on HttpClient, shared by WWW and UnityWebRequest.</summary>
    internal sealed class WebExchange
    {
        static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        public volatile bool done;
        public byte[] body = new byte[0];
        public string error;
        public long status;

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
                    // A timeout of 0, which is also what WWW always passes, cancels the request
                    // after 100 seconds in this stub; in Unity a UnityWebRequest timeout of 0
                    // means no timeout.
                    using var cts = new System.Threading.CancellationTokenSource(timeoutSeconds > 0 ? TimeSpan.FromSeconds(timeoutSeconds) : TimeSpan.FromSeconds(100));
                    using var resp = await client.SendAsync(req, cts.Token);
                    body = await resp.Content.ReadAsByteArrayAsync();
                    status = (long)resp.StatusCode;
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

    public class WWW : CustomYieldInstruction
    {
        readonly WebExchange x;
        public WWW(string url) { x = new WebExchange(url, "GET", null, null, 0); }
        public override bool keepWaiting => !x.done;
        public bool isDone => x.done;
        public string error => x.done ? x.error : null;
        public string text => x.done ? x.text : "";
        public byte[] bytes => x.done ? x.body : new byte[0];
        // Downloads are plain bytes here, never an asset bundle.
        public AssetBundle assetBundle => null;
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
        public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s);
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] received = new byte[0];
        internal bool isDone;
        public string text
        {
            get
            {
                int skip = received.Length >= 3 && received[0] == 0xEF && received[1] == 0xBB && received[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(received, skip, received.Length - skip);
            }
        }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;
        public override bool isDone { get => request.isDone; internal set { } }
    }

    public class UnityWebRequest
    {
        readonly string url, method;
        readonly byte[] body;
        readonly Dictionary<string, string> headers;
        public int timeout;
        public DownloadHandler downloadHandler;
        WebExchange x;

        UnityWebRequest(string url, string method, byte[] body, Dictionary<string, string> headers)
        { this.url = url; this.method = method; this.body = body; this.headers = headers; }

        public static UnityWebRequest Post(string url, WWWForm form) => new UnityWebRequest(url, "POST", form.data, form.headers) { downloadHandler = new DownloadHandlerBuffer() };

        public UnityWebRequestAsyncOperation Send()
        {
            x = new WebExchange(url, method, body, headers, timeout);
            return new UnityWebRequestAsyncOperation { request = this };
        }

        public bool isDone
        {
            get
            {
                if (x == null || !x.done) return false;
                // The handler gets the answer's bytes only here, the first time isDone or error is
                // read after the exchange ends, so downloadHandler.text stays empty until then;
                // Unity fills the handler as the data arrives.
                if (downloadHandler != null && !downloadHandler.isDone) { downloadHandler.received = x.body; downloadHandler.isDone = true; }
                return true;
            }
        }
        public string error => isDone ? x.error : null;
    }
}

namespace UnityEngine.UI
{
    // uGUI's namespace: the game imports it; the UI itself is NGUI.
    public class Graphic : MonoBehaviour { }
}

namespace UnityEngine.Assertions.Must
{
    // Imported by GlobalNotification; it calls none of Unity's Must* assertions.
    public static class MustExtensions { }
}
