// Stand-in for the game's server: an HTTP server on 127.0.0.1 that answers, in JSON, the API paths only the
// server answers. The start and the tests run it on a free port: var server = GameServer.Start(); server.Url;
// server.Stop(). Alone: dotnet run --project stubs/GameServer -- [--port N] [--seed DIR] (its state in memory).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public sealed partial class GameServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly Thread loop;

    /// <summary>The server's address without a trailing slash, as the client's server url: Url + "/" + path.</summary>
    public string Url { get; }
    public int Port { get; }

    /// <summary>
    /// Starts on port (0: a free one). seedFolder is where the posts a new account finds in its mailbox come from
    /// (Posts.json, also read with a ".txt" suffix: "PostList", each post's fields as the post list answers them);
    /// without it a new account has none. stateFile, when given, is where the server
    /// keeps its state across starts; without it the state lives as long as the server.
    /// </summary>
    public static GameServer Start(int port = 0, string seedFolder = null, string stateFile = null)
    {
        for (int attempt = 0; ; attempt++)
        {
            int chosen = port != 0 ? port : FreePort();
            try
            {
                return new GameServer(chosen, seedFolder, stateFile);
            }
            catch (HttpListenerException) when (port == 0 && attempt < 5)
            {
                // The free port was taken between the probe and the bind: try another one.
            }
        }
    }

    GameServer(int port, string seedFolder, string stateFile)
    {
        Port = port;
        Url = "http://127.0.0.1:" + port;
        LoadSeed(seedFolder);
        LoadState(stateFile);
        listener.Prefixes.Add(Url + "/");
        listener.Start();
        loop = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
        loop.Start();
    }

    static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public void Stop()
    {
        if (!listener.IsListening) return;
        listener.Stop();
        listener.Close();
        loop.Join(2000);
    }

    public void Dispose() { Stop(); }

    /// <summary>Requests are answered one at a time, so the stored state needs no lock beyond this loop.</summary>
    void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                return;
            }

            try
            {
                Respond(context);
                SaveState();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: " + e);
                try { context.Response.Abort(); } catch (Exception) { }
            }
        }
    }

    void Respond(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath.Trim('/');
        string text;
        using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            text = reader.ReadToEnd();

        JsonObject request = null;
        try
        {
            request = string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text) as JsonObject;
        }
        catch (System.Text.Json.JsonException)
        {
        }

        int status = 200;
        JsonObject answer;
        if (request == null)
        {
            status = 400;
            answer = Failure(INVALID_VALUE);
        }
        else
        {
            answer = Answer(path, request);
            if (answer == null)
            {
                status = 404;
                answer = new JsonObject { ["shSuccess"] = SYSTEM_ERROR, ["Message"] = "Unknown path " + path };
            }
        }

        byte[] body = Encoding.UTF8.GetBytes(answer.ToJsonString());
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json; charset=utf-8";
        context.Response.ContentLength64 = body.Length;
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    public static int Main(string[] args)
    {
        int port = 0;
        string seed = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
            else if (args[i] == "--seed" && i + 1 < args.Length) seed = args[++i];
            else
            {
                Console.Error.WriteLine("usage: GameServer [--port N] [--seed DIR]");
                return 2;
            }
        }

        using (GameServer server = Start(port, seed))
        {
            Console.WriteLine("Game server on " + server.Url + " (Ctrl+C stops it)");
            var stopped = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
            stopped.Wait();
        }
        return 0;
    }
}
