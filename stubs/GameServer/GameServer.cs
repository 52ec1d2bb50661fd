// Stand-in for the game server: an HttpListener on 127.0.0.1 (port from the game's config file) that answers what the
// game asks. Every gift code is invalid (result -6); logs and logins are accepted; the resource version is the one the
// served Resources folder carries, and a client on another version is given all that folder's files to fetch (none when
// on that version); res/<path> serves that folder's files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using LitJson;

public sealed class GameServer
{
    private readonly HttpListener listener = new HttpListener();
    private readonly string resourcesDir;
    private readonly string version;

    /// <summary>Each request's path and body, in order.</summary>
    public readonly List<string> Requests = new List<string>();

    public GameServer(string resourcesDir)
    {
        this.resourcesDir = resourcesDir;
        Dictionary<string, string> config = ReadConfig(Path.Combine(resourcesDir, "config.txt"));
        version = config.ContainsKey("version") ? config["version"] : string.Empty;
        listener.Prefixes.Add(string.Format("http://{0}:{1}/", config["server"], config["port"]));
    }

    private static Dictionary<string, string> ReadConfig(string file)
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        foreach (string raw in File.ReadAllLines(file))
        {
            string line = raw.Trim();
            int eq = line.IndexOf('=');
            if (line.StartsWith("#") || eq <= 0) continue;
            values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
        }
        return values;
    }

    public void Start()
    {
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Close();
    }

    private void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                Answer(context);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                context.Response.StatusCode = 500;
                context.Response.Close();
            }
        }
    }

    private void Answer(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath.TrimStart('/');
        string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
        lock (Requests) Requests.Add(path + " " + body);
        Console.WriteLine("{0} {1}", path, body);

        if (path.StartsWith("res/"))
        {
            string file = Path.GetFullPath(Path.Combine(resourcesDir, path.Substring(4)));
            if (!file.StartsWith(Path.GetFullPath(resourcesDir)) || !File.Exists(file))
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }
            Reply(context, File.ReadAllBytes(file));
            return;
        }

        JsonData args = body.StartsWith("kwargs=") ? JsonMapper.ToObject(body.Substring(7)) : new JsonData();
        JsonData reply = new JsonData();
        switch (path)
        {
            case "use_sncode/":
                reply["result"] = args.Keys.Contains("sncode") ? -6 : -1;
                break;
            case "send_log/":
            case "login/":
                reply["result"] = args.Keys.Contains("str_playerid") ? 0 : -1;
                if (path == "login/") reply["jian_ge"] = 0;
                break;
            case "check_version/":
                reply["result"] = 0;
                reply["version"] = version;
                reply["files"] = new JsonData();
                reply["files"].SetJsonType(JsonType.Array);
                if (args.Keys.Contains("version") && (string)args["version"] != version)
                    foreach (string file in Directory.GetFiles(resourcesDir, "*", SearchOption.AllDirectories))
                        reply["files"].Add(Path.GetRelativePath(resourcesDir, file).Replace('\\', '/'));
                break;
            default:
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
        }
        Reply(context, Encoding.UTF8.GetBytes(reply.ToJson()));
    }

    private static void Reply(HttpListenerContext context, byte[] data)
    {
        context.Response.ContentLength64 = data.Length;
        context.Response.OutputStream.Write(data, 0, data.Length);
        context.Response.Close();
    }

    /// <summary>dotnet run --project stubs/GameServer [Resources folder]</summary>
    public static void Main(string[] args)
    {
        GameServer server = new GameServer(args.Length > 0 ? args[0] : "Resources");
        server.Start();
        Console.WriteLine("game server stand-in listening; Enter stops it");
        if (Console.ReadLine() == null)
            Thread.Sleep(Timeout.Infinite);
        server.Stop();
    }
}
