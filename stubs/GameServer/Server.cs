// Stand-in for the game's server: one process-local server on 127.0.0.1 that answers the game's
// web routes (HttpListener) and its socket protocol (TcpListener), keeping players, friends,
// mails, chat, ranks, cars, lots and shifts in memory. Every answer comes from what earlier
// requests stored.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    public partial class Server
    {
        public readonly World world = new World();
        public int HttpPort { get; private set; }
        public int SocketPort { get; private set; }
        public string HttpUrl => "http://127.0.0.1:" + HttpPort;

        private HttpListener http;
        private TcpListener tcp;

        /// <summary>Starts the server on 127.0.0.1: on the given ports, or on free ones (0).</summary>
        public static Server Start(int httpPort = 0, int socketPort = 0)
        {
            var s = new Server();
            s.AddRoutes();
            s.AddCommands();
            s.tcp = new TcpListener(IPAddress.Loopback, socketPort);
            s.tcp.Start();
            s.SocketPort = ((IPEndPoint)s.tcp.LocalEndpoint).Port;
            new Thread(s.AcceptLoop) { IsBackground = true }.Start();
            for (int attempt = 0; ; attempt++)
            {
                var probe = new TcpListener(IPAddress.Loopback, httpPort);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                try
                {
                    s.http = new HttpListener();
                    s.http.Prefixes.Add("http://127.0.0.1:" + port + "/");
                    s.http.Start();
                    s.HttpPort = port;
                    break;
                }
                catch (HttpListenerException) when (attempt < 5 && httpPort == 0) { }
            }
            new Thread(s.HttpLoop) { IsBackground = true }.Start();
            return s;
        }

        public void Stop()
        {
            http.Stop();
            tcp.Stop();
            lock (world) foreach (var c in sessions.ToArray()) c.Close();
        }

        private void HttpLoop()
        {
            while (http.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = http.GetContext(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        private void Serve(HttpListenerContext ctx)
        {
            int code = 200;
            string text = "";
            try
            {
                string path = ctx.Request.Url.AbsolutePath.Trim('/');
                var form = ReadForm(ctx.Request);
                if (routes.TryGetValue(path, out Route route))
                {
                    lock (world)
                    {
                        Player me = world.Get(U(form, "guid"));
                        text = me == null ? Answer(FAIL).ToJsonString() : route(me, form).ToJsonString();
                    }
                }
                else
                {
                    code = 404;
                }
            }
            catch (Exception e)
            {
                code = 500;
                text = e.Message;
            }
            byte[] body = Encoding.UTF8.GetBytes(text);
            try
            {
                ctx.Response.StatusCode = code;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
            // The server was stopped while it answered: the answer is dropped.
            catch (ObjectDisposedException) { }
            catch (HttpListenerException) { }
            catch (InvalidOperationException) { }
        }

        /// <summary>The query and the posted form, urlencoded or multipart.</summary>
        private static Dictionary<string, string> ReadForm(HttpListenerRequest req)
        {
            var f = new Dictionary<string, string>();
            foreach (string k in req.QueryString.AllKeys.Where(k => k != null)) f[k] = req.QueryString[k];
            if (!req.HasEntityBody) return f;
            string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
            string type = req.ContentType ?? "";
            int b = type.IndexOf("boundary=", StringComparison.Ordinal);
            if (type.StartsWith("multipart/form-data") && b >= 0)
            {
                string boundary = "--" + type.Substring(b + 9).Trim('"');
                foreach (string part in body.Split(boundary))
                {
                    int n = part.IndexOf("name=\"", StringComparison.Ordinal);
                    int head = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                    if (n < 0 || head < 0) continue;
                    string name = part.Substring(n + 6, part.IndexOf('"', n + 6) - n - 6);
                    string value = part.Substring(head + 4);
                    f[name] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
                }
                return f;
            }
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string k = eq < 0 ? pair : pair.Substring(0, eq);
                string v = eq < 0 ? "" : pair.Substring(eq + 1);
                f[WebUtility.UrlDecode(k)] = WebUtility.UrlDecode(v);
            }
            return f;
        }
    }
}
