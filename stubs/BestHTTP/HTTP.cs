// Stand-in for the BestHTTP plug-in as the game uses it (LTNet.NetAssist.HTTP.Request): sends the
// request for real through HttpClient and calls the callback back on the frame loop.
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using BestHTTP;
using UnityEngine;

namespace LTNet.NetAssist
{
    public static class HTTP
    {
        public class Response
        {
            public int status;
            public byte[] Bytes;
            public string Text
            {
                get { return System.Text.Encoding.UTF8.GetString(Bytes); }
            }
        }

        public class Request
        {
            private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
            private readonly string method;
            private readonly string url;
            public bool isDone;
            public Response response;   // null when no answer came

            public Request(string method, string url)
            {
                this.method = method;
                this.url = url;
            }

            public void Send(Action<Request> callback)
            {
                HTTPUpdateDelegator.Check();
                client.SendAsync(new HttpRequestMessage(new HttpMethod(method), url)).ContinueWith(t =>
                {
                    if (t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                    {
                        response = new Response { status = (int)t.Result.StatusCode, Bytes = t.Result.Content.ReadAsByteArrayAsync().Result };
                    }
                    HTTPUpdateDelegator.Post(() =>
                    {
                        isDone = true;
                        if (callback != null)
                        {
                            callback(this);
                        }
                    });
                });
            }
        }
    }
}

namespace BestHTTP
{
    /// <summary>
    /// Hands finished requests back to the game in Update, on the frame loop.
    /// </summary>
    public class HTTPUpdateDelegator : MonoBehaviour
    {
        private static readonly ConcurrentQueue<Action> done = new ConcurrentQueue<Action>();
        private static HTTPUpdateDelegator instance;

        public static void Check()
        {
            if (instance == null)
            {
                GameObject go = new GameObject("HTTP Update Delegator");
                UnityEngine.Object.DontDestroyOnLoad(go);
                instance = go.AddComponent<HTTPUpdateDelegator>();
            }
        }

        public static void Post(Action action)
        {
            done.Enqueue(action);
        }

        private void Update()
        {
            Action action;
            while (done.TryDequeue(out action))
            {
                action();
            }
        }
    }
}
