using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// The program's start: dotnet run --project start -- [--data DIR] [--script FILE] [--server URL]
    /// Commands, one per line, from the script or standard input:
    ///   frames N              run N frames
    ///   send PATH METHOD [ARG] SendMessage to the active object at PATH (a button press: send PATH OnClick)
    ///   type PATH TEXT        set the text of the input at PATH; on a drop-down, pick its item TEXT
    ///   touch X Y [PHASE]     a touch at screen point (X, Y) in the next frame (PHASE: Began, Stationary ...)
    ///   key NAME              a key pressed in the next frame (UpArrow, Space, Escape ...)
    ///   background SECONDS    the app in the background for SECONDS, then back (OnApplicationPause true, false)
    ///   show                  print the active panels and popups and every active label's text
    ///   quit                  end the run
    /// A PATH with spaces is written in double quotes; it may be the end of an object's path, and PATH#N names the
    /// Nth object at that path, in the order show prints them.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.Combine(Directory.GetCurrentDirectory(), "save");
            string script = null;
            string server = null;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data": data = args[++i]; break;
                    case "--script": script = args[++i]; break;
                    case "--server": server = args[++i]; break;
                    default:
                        Console.Error.WriteLine("Unknown option " + args[i]);
                        return 2;
                }
            }

            GameServer local = server == null ? LocalServer(data) : null;
            var host = new GameHost(data, server ?? local.Url);
            using (var input = script != null ? new StreamReader(script) : Console.In)
            {
                string line;
                while (!Player.QuitRequested && (line = input.ReadLine()) != null)
                {
                    try
                    {
                        if (!Run(host, line)) break;
                    }
                    catch (Exception e) when (e is ArgumentException || e is FormatException)
                    {
                        Console.WriteLine("? " + e.Message);
                    }
                }
            }
            host.Quit();
            local?.Stop();
            return 0;
        }

        /// <summary>
        /// The game-server stand-in the start runs unless --server names one: on a free port of this machine, keeping
        /// its state in the data folder, so a relaunch on that folder meets the same server.
        /// </summary>
        public static GameServer LocalServer(string data)
        {
            return GameServer.Start(0, null, Path.Combine(data, "game-server.json"));
        }

        /// <summary>Runs one command; false ends the run.</summary>
        static bool Run(GameHost host, string line)
        {
            var words = Split(line);
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            switch (words[0])
            {
                case "frames":
                    host.Frames(int.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "send":
                    host.Send(words[1], words[2], words.Length > 3 ? words[3] : null);
                    break;
                case "type":
                    host.Type(words[1], words.Length > 2 ? words[2] : "");
                    break;
                case "touch":
                    host.Touch(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture),
                        words.Length > 3 ? (TouchPhase)Enum.Parse(typeof(TouchPhase), words[3], true) : TouchPhase.Began);
                    break;
                case "key":
                    host.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    break;
                case "background":
                    host.Background(double.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "show":
                    Console.Write(host.Show());
                    break;
                case "quit":
                    return false;
                default:
                    throw new ArgumentException("Unknown command " + words[0]);
            }
            return true;
        }

        /// <summary>Words separated by spaces; a word in double quotes may hold spaces, and type's text is the rest of the line.</summary>
        static string[] Split(string line)
        {
            var words = new System.Collections.Generic.List<string>();
            int i = 0;
            line = line.Trim();
            while (i < line.Length)
            {
                if (line[i] == ' ') { i++; continue; }
                if (words.Count == 2 && words[0] == "type")
                {
                    words.Add(line.Substring(i));
                    break;
                }
                if (line[i] == '"')
                {
                    int end = line.IndexOf('"', i + 1);
                    if (end < 0) end = line.Length;
                    words.Add(line.Substring(i + 1, end - i - 1));
                    i = end + 1;
                    continue;
                }
                int next = line.IndexOf(' ', i);
                if (next < 0) next = line.Length;
                words.Add(line.Substring(i, next - i));
                i = next;
            }
            return words.ToArray();
        }
    }
}
