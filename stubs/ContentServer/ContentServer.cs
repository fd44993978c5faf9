// Replacement for the product's data and content servers: serves the files of a data folder by
// request path on 127.0.0.1. In JSON, JavaScript and XML files, "{server}" stands for the server's
// own address (http://127.0.0.1:PORT), so that the data can name its pictures on this server.
using System;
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
                string path = Path.GetFullPath(Path.Combine(dataFolder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
                if (context.Request.HttpMethod != "GET" || !path.StartsWith(dataFolder + Path.DirectorySeparatorChar) || !File.Exists(path))
                {
                    response.StatusCode = context.Request.HttpMethod == "GET" ? 404 : 405;
                    return;
                }
                string extension = Path.GetExtension(path).ToLowerInvariant();
                byte[] body = File.ReadAllBytes(path);
                switch (extension)
                {
                    case ".json":
                    case ".js":
                    case ".xml":
                        response.ContentType = extension == ".xml" ? "text/xml; charset=utf-8" : "application/json; charset=utf-8";
                        body = Encoding.UTF8.GetBytes(File.ReadAllText(path).Replace("{server}", BaseUrl));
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

        public void Dispose()
        {
            listener.Close();
        }
    }
}
