using System;
using System.IO;
using System.Linq;
using Start;
using Telreto.FxR.GUI;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A launch of the game from its start in a fresh data folder, with the game-server stand-in on a free
    /// port of this machine; disposing quits the game and stops the server.
    /// </summary>
    public sealed class Launch : IDisposable
    {
        public readonly string Data;
        public readonly GameServer Server;
        public GameHost Host { get; private set; }

        public Launch(string data = null)
        {
            Data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Path.GetRandomFileName());
            Server = GameServer.Start();
            Relaunch();
        }

        /// <summary>Quits the running game and starts it again on the same data folder.</summary>
        public void Relaunch()
        {
            Host?.Quit();
            Host = new GameHost(Data, Server.Url);
        }

        public string PagePath => GUIController.Instance?.CurrentPagePath;

        public bool PopupOpen(string name) =>
            GUIController.Instance != null && GUIController.Instance.PopupList.Any(p => p != null && p.name == name);

        /// <summary>Runs frames until the page at the path is open and every popup is closed or the limit passes.</summary>
        public void WaitForPage(string path, int limit = 600)
        {
            Assert.True(Host.FramesUntil(() => PagePath == path && GUIController.Instance.PopupAmount == 0, limit),
                "page " + path + " not reached; screen:\n" + Host.Show());
            Host.Frames(10);
        }

        public void Dispose()
        {
            Host?.Quit();
            Server.Stop();
        }
    }
}
