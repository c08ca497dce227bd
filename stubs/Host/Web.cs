// Stand-ins for the outside web servers the app calls: the update server, the licence server,
// the commands feed, the hosting panel and the IP echo. They answer on an HttpListener at
// 127.0.0.1, and the app's own addresses are routed to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace ZenreLia.Host
{
    public class Web : IWebRequestCreate
    {
        // The addresses the app calls, each served here under /<host>/.
        private static readonly string[] Prefixes =
        {
            "http://updates.example/", "http://galsazo-host.example/", "https://galsazo-host.example/",
            "https://panel.galsazo-host.example/", "https://panel.hosting.example/", "https://api.ipify.org/"
        };

        private static Web started;

        private readonly HttpListener listener = new HttpListener();
        private readonly string dataFolder = Path.Combine(AppContext.BaseDirectory, "web");
        // Game servers of the panel by ip:port: their token and whether they run.
        private readonly Dictionary<string, (string Token, bool Running)> servers = new Dictionary<string, (string, bool)>();
        private int port;

        public static void Start()
        {
            if (started != null)
                return;
            started = new Web();
            foreach (string line in File.ReadAllLines(Path.Combine(started.dataFolder, "servers.txt")).Where(l => l.Trim() != "" && !l.StartsWith("#")))
            {
                string[] fields = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                started.servers[fields[0]] = (fields[1], false);
            }
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            started.port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            started.listener.Prefixes.Add($"http://127.0.0.1:{started.port}/");
            started.listener.Start();
            Task.Run(started.Serve);
            foreach (string prefix in Prefixes)
                WebRequest.RegisterPrefix(prefix, started);
        }

        public WebRequest Create(Uri uri) => WebRequest.Create($"http://127.0.0.1:{port}/{uri.Host}{uri.PathAndQuery}");

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context = await listener.GetContextAsync();
                string body;
                lock (servers)
                    body = Answer(context.Request);
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private string Answer(HttpListenerRequest request)
        {
            string path = request.Url.AbsolutePath;
            if (path == "/updates.example/ZenreLia/version.php")
                return File.ReadAllText(Path.Combine(dataFolder, "version.txt")).Trim();
            if (path == "/galsazo-host.example/ZenreLia/commands.php")
                return string.Join("___", File.ReadAllLines(Path.Combine(dataFolder, "commands.txt")).Where(l => l.Trim() != ""));
            if (path.StartsWith("/galsazo-host.example/ZenreLia/") && path.EndsWith(".php"))
                return "Not licensed";
            if (path.EndsWith("/ogp_api.php"))
                return Panel(request.Url.Query.TrimStart('?').Split('&'));
            // ipify answers with the caller's public address; here the answer is the address the
            // request came from, which is the loopback one.
            if (path.StartsWith("/api.ipify.org/"))
                return request.RemoteEndPoint.Address.ToString();
            return "";
        }

        // ogp_api.php?gamemanager/ACTION&token=&ip=&port=&mod_key=
        private string Panel(string[] query)
        {
            var fields = query.Skip(1).Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : "");
            string action = query[0].Replace("gamemanager/", "");
            string server = fields.GetValueOrDefault("ip") + ":" + fields.GetValueOrDefault("port");
            if (!servers.TryGetValue(server, out var state))
                return Reply(false, "Unknown game server " + server);
            if (state.Token != fields.GetValueOrDefault("token"))
                return Reply(false, "Wrong token");
            if (action == "start" && state.Running)
                return Reply(false, "Server is already running");
            if ((action == "stop" || action == "restart") && !state.Running)
                return Reply(false, "Server is not running");
            if (action != "start" && action != "stop" && action != "restart")
                return Reply(false, "Unknown command");
            servers[server] = (state.Token, action != "stop");
            return Reply(true, "Server has been " + (action == "stop" ? "stopped" : action + "ed"));
        }

        private static string Reply(bool ok, string message) => "{\"status\":" + (ok ? 1 : 0) + ",\"message\":\"" + message + "\"}";
    }
}
