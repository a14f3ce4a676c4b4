// Part of the stand-in for the call-centre server (stubs/Server): the HTTP loop and the dispatch table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace SybeTecServer
{
    /// <summary>A handler serves one request and returns the reply to send.</summary>
    public delegate Reply Handler(Request req);

    /// <summary>
    /// The server: one HttpListener on http://127.0.0.1:{port}/, dispatching each request by path
    /// (and by the multipart "action" field) to a handler method. Handlers live in partial pieces of
    /// this class, one file per area (Login.cs ...), each registering its routes from the constructor.
    /// </summary>
    public partial class StubServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Handler> routes = new Dictionary<string, Handler>(StringComparer.OrdinalIgnoreCase);
        private readonly List<KeyValuePair<string, Handler>> prefixRoutes = new List<KeyValuePair<string, Handler>>();
        private Thread loop;

        public int Port { get; private set; }
        public string BaseUrl { get; private set; }
        public DataStore Store { get; private set; }
        /// <summary>Where each request is logged (one line); null = quiet.</summary>
        public TextWriter Log { get; set; }

        public StubServer(int port, string seedFile = null)
        {
            Port = port;
            BaseUrl = "http://127.0.0.1:" + port + "/";
            Store = DataStore.Load(seedFile);
            listener.Prefixes.Add(BaseUrl);
            RegisterLoginRoutes();
            RegisterCrmRoutes();
            RegisterOutboundRoutes();
            RegisterBatchRoutes();
            RegisterSmsRoutes();
            RegisterSettingsRoutes();
            RegisterSyncRoutes();
            RegisterHistoryRoutes();
            RegisterMainWindowRoutes();
        }

        /// <summary>Serve every request to path (any action). A path ending in "/*" matches everything below it (req.PathArg = the rest).</summary>
        public void Route(string path, Handler handler)
        {
            Route(path, null, handler);
        }

        /// <summary>Serve requests to path whose multipart field "action" equals action (null = any action).</summary>
        public void Route(string path, string action, Handler handler)
        {
            string key = RouteKey(path.EndsWith("/*") ? Request.NormalizePath(path.Substring(0, path.Length - 2)) + "/" : Request.NormalizePath(path), action);
            if (path.EndsWith("/*"))
            {
                prefixRoutes.RemoveAll(r => string.Equals(r.Key, key, StringComparison.OrdinalIgnoreCase));
                prefixRoutes.Add(new KeyValuePair<string, Handler>(key, handler));
                prefixRoutes.Sort((a, b) => b.Key.Length.CompareTo(a.Key.Length)); // longest prefix first
            }
            else
            {
                routes[key] = handler;
            }
        }

        private static string RouteKey(string path, string action)
        {
            return string.IsNullOrEmpty(action) ? path : path + "#" + action;
        }

        public void Start()
        {
            listener.Start();
            loop = new Thread(Loop) { IsBackground = true, Name = "StubServer:" + Port };
            loop.Start();
        }

        public void Stop()
        {
            if (listener.IsListening)
            {
                listener.Stop();
            }
        }

        public void Dispose()
        {
            Stop();
            listener.Close();
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    break; // stopped
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        private void Serve(HttpListenerContext ctx)
        {
            Reply reply;
            Request req = null;
            // failures carry every error flag the client's readers use (Error / iserror / success-as-error)
            try
            {
                req = Request.Read(ctx.Request);
                Handler handler = FindHandler(req);
                reply = handler != null
                    ? handler(req)
                    : Reply.Json(new { Error = true, iserror = true, success = true, message = "no handler for " + req.Path + (req.Action != null ? " action=" + req.Action : "") }, 404);
            }
            catch (Exception ex)
            {
                reply = Reply.Json(new { Error = true, iserror = true, success = true, message = ex.Message }, 500);
                WriteLog("error: " + ex);
            }
            WriteLog(string.Format("{0} {1}{2} -> {3}", ctx.Request.HttpMethod, ctx.Request.RawUrl,
                req != null && req.Action != null ? " action=" + req.Action : "", reply.Status));
            try
            {
                HttpListenerResponse res = ctx.Response;
                res.StatusCode = reply.Status;
                res.ContentType = reply.ContentType;
                res.ContentLength64 = reply.Body.Length;
                res.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                res.OutputStream.Close();
            }
            catch (Exception ex)
            {
                WriteLog("write failed: " + ex.Message);
            }
        }

        private Handler FindHandler(Request req)
        {
            Handler h;
            if (req.Action != null && routes.TryGetValue(RouteKey(req.Path, req.Action), out h)) return h;
            if (routes.TryGetValue(req.Path, out h)) return h;
            string path = req.Path + "/";
            foreach (bool withAction in new[] { true, false })
            {
                if (withAction && req.Action == null) continue;
                foreach (KeyValuePair<string, Handler> r in prefixRoutes)
                {
                    int hash = r.Key.IndexOf('#');
                    string prefix = hash < 0 ? r.Key : r.Key.Substring(0, hash);
                    string action = hash < 0 ? null : r.Key.Substring(hash + 1);
                    if (withAction != (action != null)) continue;
                    if (action != null && !string.Equals(action, req.Action, StringComparison.OrdinalIgnoreCase)) continue;
                    if (path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && path.Length > prefix.Length)
                    {
                        req.PathArg = req.Path.Substring(prefix.Length);
                        return r.Value;
                    }
                }
            }
            return null;
        }

        private void WriteLog(string line)
        {
            TextWriter log = Log;
            if (log == null) return;
            lock (log)
            {
                log.WriteLine(DateTime.Now.ToString("HH:mm:ss ") + line);
                log.Flush();
            }
        }
    }
}
