// Replacement for the product's data and content servers: serves the files of a data folder by
// request path on 127.0.0.1. In JSON, JavaScript and XML files, "{server}" stands for the server's
// own address (http://127.0.0.1:PORT), so that the data can name its pictures on this server.
// Files are served with an ETag and Last-Modified and answered 304 to a request that has them
// already; a file's ".headers" beside it (lines "Name: value") adds headers, e.g. Cache-Control.
// The notification registration service: POST to a path registers the "uri" query value and
// answers its registration id; PUT to PATH/ID changes it; DELETE with "regid" removes it.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ContentServer
{
    public class ContentServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string dataFolder;

        /// <summary>The registrations made with the notification service: "PATH/ID" to the channel URI.</summary>
        public ConcurrentDictionary<string, string> Registrations { get; } = new ConcurrentDictionary<string, string>();

        /// <summary>Starts serving dataFolder on the port, or on a free port when it is 0.</summary>
        public ContentServer(string dataFolder, int port = 0)
        {
            this.dataFolder = Path.GetFullPath(dataFolder);
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "content server" }.Start();
        }

        public string BaseUrl { get; }

        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: ContentServer PORT DATA_FOLDER");
                return 2;
            }
            using (ContentServer server = new ContentServer(args[1], int.Parse(args[0])))
            {
                Console.WriteLine("serving {0} at {1}", args[1], server.BaseUrl);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            using (HttpListenerResponse response = context.Response)
            {
                if (context.Request.HttpMethod != "GET")
                {
                    Register(context.Request, response);
                    return;
                }
                string path = Path.GetFullPath(Path.Combine(dataFolder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
                if (!path.StartsWith(dataFolder + Path.DirectorySeparatorChar) || !File.Exists(path))
                {
                    response.StatusCode = 404;
                    return;
                }
                DateTime written = File.GetLastWriteTimeUtc(path);
                string etag = "\"" + written.Ticks.ToString("x") + "\"";
                DateTime modified = written.AddTicks(-(written.Ticks % TimeSpan.TicksPerSecond));
                response.AddHeader("ETag", etag);
                response.AddHeader("Last-Modified", modified.ToString("R"));
                if (File.Exists(path + ".headers"))
                    foreach (string line in File.ReadAllLines(path + ".headers"))
                        if (line.Contains(':'))
                            response.AddHeader(line.Substring(0, line.IndexOf(':')).Trim(), line.Substring(line.IndexOf(':') + 1).Trim());
                DateTime since;
                if (context.Request.Headers["If-None-Match"] == etag
                    || (context.Request.Headers["If-None-Match"] == null && DateTime.TryParse(context.Request.Headers["If-Modified-Since"], null, System.Globalization.DateTimeStyles.AdjustToUniversal, out since) && since >= modified))
                {
                    response.StatusCode = 304;
                    return;
                }
                string extension = Path.GetExtension(path).ToLowerInvariant();
                bool text = extension == ".json" || extension == ".js" || extension == ".xml";
                byte[] body = text ? Encoding.UTF8.GetBytes(File.ReadAllText(path).Replace("{server}", BaseUrl)) : File.ReadAllBytes(path);
                switch (extension)
                {
                    case ".json":
                    case ".js":
                    case ".xml":
                        response.ContentType = extension == ".xml" ? "text/xml; charset=utf-8" : "application/json; charset=utf-8";
                        break;
                    case ".jpg":
                        response.ContentType = "image/jpeg";
                        break;
                    case ".png":
                        response.ContentType = "image/png";
                        break;
                }
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
        }

        void Register(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath.TrimEnd('/');
            string uri = request.QueryString["uri"], id = request.QueryString["regid"];
            switch (request.HttpMethod)
            {
                case "POST" when uri != null:
                    id = Guid.NewGuid().ToString("N");
                    Registrations[path + "/" + id] = uri;
                    byte[] body = Encoding.UTF8.GetBytes(id);
                    response.ContentType = "text/plain; charset=utf-8";
                    response.OutputStream.Write(body, 0, body.Length);
                    break;
                case "PUT" when uri != null && Registrations.ContainsKey(path):
                    Registrations[path] = uri;
                    break;
                case "DELETE" when id != null:
                    response.StatusCode = Registrations.TryRemove(path + "/" + id, out uri) ? 200 : 404;
                    break;
                default:
                    response.StatusCode = request.HttpMethod == "PUT" ? 404 : 400;
                    break;
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
