// Stand-in for the Unity engine: Application, SystemInfo, Screen and Handheld as an Android device shows them.
// The host sets persistentDataPath and internetReachability; Quit ends the run, OpenURL prints the address.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string dataFolder;

        /// <summary>The save folder: set by the host, by default the folder "save" in the working directory.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataFolder == null) persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "save");
                return dataFolder;
            }
            set
            {
                dataFolder = Path.GetFullPath(value);
                Directory.CreateDirectory(dataFolder);
                PlayerPrefs.Reload();
            }
        }

        public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "cache"); } }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = 30;

        public static string loadedLevelName { get { return Player.LoadedLevel; } }

        public static void LoadLevel(string name)
        {
            Player.RequestLevel(name, null);
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            var op = new AsyncOperation();
            Player.RequestLevel(levelName, op);
            return op;
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Player.Quit();
        }

        public static void OpenURL(string url)
        {
            // Only logged; Unity opens the address in the device's browser or handler.
            Debug.Log("Application.OpenURL: " + url);
        }
    }

    public static class SystemInfo
    {
        /// <summary>Stable per data folder: kept in a file beside the save.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device_id");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }

        public static string deviceModel { get { return "Host Device"; } }
        public static string operatingSystem { get { return "Android OS (host stand-in)"; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable and fixed at start here; in Unity the screen size is read-only and comes from
        /// the device.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class Handheld
    {
        /// <summary>
        /// Does nothing; Unity vibrates the device.
        /// </summary>
        public static void Vibrate()
        {
        }
    }
}
