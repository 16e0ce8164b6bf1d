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
    /// port of this machine, as the start runs it; disposing quits the game and stops the server.
    /// </summary>
    public sealed class Launch : IDisposable
    {
        public readonly string Data;
        public GameServer Server { get; private set; }
        public GameHost Host { get; private set; }

        readonly bool ownServer;

        /// <summary>A launch on its own server, or on another launch's server (another device of the same players).</summary>
        public Launch(string data = null, GameServer server = null)
        {
            Data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Path.GetRandomFileName());
            ownServer = server == null;
            Server = server ?? Program.LocalServer(Data);
            Relaunch();
        }

        /// <summary>Quits the running game and its own server, and starts both again on the same data folder.</summary>
        public void RelaunchWithTheServer()
        {
            Host.Quit();
            Server.Stop();
            Server = Program.LocalServer(Data);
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

        /// <summary>The labels' text at a path (or the end of one).</summary>
        public static string Label(string path) => GameHost.Find(path).GetComponent<UILabel2>().text;

        /// <summary>
        /// Logs in as a guest; a first run opens the opening page. With returning, the first run's tutorial is
        /// taken as played (and the out-game tutorials too, unless tutorials) and the game is started again, so
        /// the login reaches the main page; a notice that queues on entry is closed.
        /// </summary>
        public void LoginAsGuest(bool returning, int ruby = 0, int bestStage = 0, bool tutorials = false)
        {
            WaitForPage("Page/Login/LoginPanel");
            Host.Press("LoginPanel/GuestButton");
            Assert.True(Host.FramesUntil(() => PagePath == "Page/Opening/OpeningPanel", 300), Host.Show());
            if (!returning) return;
            Telreto.FxR.ModelManager.Instance.SettingStorage.UserRecord.Tutorial_IngameNormal = 1;
            if (!tutorials) Telreto.FxR.ModelManager.Instance.SettingStorage.UserRecord.SetAllTutorialComplete();
            OfflineManager.Instance.Ruby = ruby;
            Telreto.FxR.ModelManager.Instance.SettingStorage.UserRecord.BestStage = bestStage;
            LoginAgain();
        }

        /// <summary>The game started again and a returning guest's login to the main page; a notice that queues on entry is closed.</summary>
        public void LoginAgain()
        {
            Relaunch();
            WaitForPage("Page/Login/LoginPanel");
            Host.Press("LoginPanel/GuestButton");
            Assert.True(Host.FramesUntil(() => PagePath == "Page/Main/MainPanel", 300), Host.Show());
            Host.Frames(30);
            if (PopupOpen("NoticePopupPanel")) Host.Press("NoticePopupPanel/CloseButton");
            WaitForPage("Page/Main/MainPanel");
        }

        /// <summary>The bottom bar's start button: its friend and shop calls, then the ready popup.</summary>
        public void OpenReadyPopup()
        {
            Host.Press("BottomBar/GameStartButton");
            Assert.True(Host.FramesUntil(() => PopupOpen("ReadyPopupPanel"), 120), Host.Show());
            Host.Frames(10);
        }

        /// <summary>The ready popup's start button (the wide one while hell mode is locked) and the run's scene.</summary>
        public void StartRun()
        {
            Host.Press("ReadyPopupPanel/StartButtons/NormalButtonLong");
            Assert.True(Host.FramesUntil(() => Application.loadedLevelName == Scenes.InGame && ScoreController.Instance != null, 300), Host.Show());
            Host.Frames(30);
        }

        /// <summary>A run left to its game over, the revival declined, and its result page once it has counted up.</summary>
        public void RunToTheResultPage()
        {
            Assert.True(Host.FramesUntil(() => Active("GameOverItem/Root/NoButton"), 6000), Host.Show());
            Host.Press("GameOverItem/Root/NoButton");
            Assert.True(Host.FramesUntil(() => PagePath == "Page/Result/ResultStatPanel", 600), Host.Show());
            Host.Frames(400);
        }

        public bool Active(string path) => GameHost.Find(path) != null;

        public static string Text(string path) => GameHost.Find(path).GetComponent<EasyFontTextMesh>().Text;

        /// <summary>Every launch ends with no error or exception logged by the game.</summary>
        public void Dispose()
        {
            int errors = Debug.ErrorCount;
            string lastError = Debug.LastError;
            Host?.Quit();
            if (ownServer) Server.Stop();
            if (Directory.Exists(Data)) Directory.Delete(Data, true);
            Assert.True(errors == 0, lastError);
        }
    }
}
