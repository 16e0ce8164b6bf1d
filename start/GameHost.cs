using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Telreto.FxR.GUI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Start
{
    /// <summary>
    /// Plays the player's part: starts the game in a data folder, runs frames, and delivers what the player does
    /// (button presses, typed text, touches, keys). The tests drive the same class.
    /// </summary>
    public class GameHost
    {
        public string ServerUrl { get; private set; }

        /// <summary>Starts the game as a fresh launch of the app: the boot scene in the given data folder.</summary>
        public GameHost(string dataFolder, string serverUrl)
        {
            ServerUrl = serverUrl;
            Player.Reset();
            ResetGameStatics();
            Debug.ResetCounts();
            Application.persistentDataPath = dataFolder;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            UnityEngine.Random.InitState(1);
            Scenes.Register(serverUrl);
            Player.LoadLevel(Scenes.Intro);
        }

        static List<(FieldInfo field, object value)> initialStatics;

        /// <summary>
        /// A launch starts with the game's statics at their initial values, as a new process has them: the values
        /// the static fields hold once their classes are initialized are taken before the first launch, and put
        /// back before every later one.
        /// </summary>
        static void ResetGameStatics()
        {
            if (initialStatics == null)
            {
                initialStatics = new List<(FieldInfo, object)>();
                foreach (var type in typeof(OfflineManager).Assembly.GetTypes())
                {
                    if (type.ContainsGenericParameters) continue;
                    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral && !f.IsInitOnly) initialStatics.Add((f, f.GetValue(null)));
                }
            }
            foreach (var (field, value) in initialStatics) field.SetValue(null, value);
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count && !Player.QuitRequested; i++) Player.Frame();
        }

        /// <summary>Runs frames until the condition holds; false when it does not within the limit.</summary>
        public bool FramesUntil(Func<bool> condition, int limit)
        {
            for (int i = 0; i < limit && !Player.QuitRequested; i++)
            {
                if (condition()) return true;
                Player.Frame();
            }
            return condition();
        }

        /// <summary>
        /// The active object at a path: the full path from a root ("UI Root (2D)/GUIController/..."), or the end
        /// of one ("LoginPanel/GuestButton"), or a name. A "#N" after it names the Nth object at that path, in the
        /// order show prints them ("InventoryItem(Clone)#2" is the second row).
        /// </summary>
        public static GameObject Find(string path)
        {
            int hash = path.LastIndexOf('#'), nth;
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out nth))
                return InTreeOrder().Where(g => EndsWith(g, path.Substring(0, hash))).ElementAtOrDefault(nth - 1);
            var go = GameObject.Find(path);
            if (go != null) return go;
            return Object.FindObjectsOfType<Transform>()
                .Select(t => t.gameObject)
                .FirstOrDefault(g => EndsWith(g, path));
        }

        static bool EndsWith(GameObject go, string path)
        {
            return ("/" + PathOf(go.transform)).EndsWith("/" + path.Trim('/'), StringComparison.Ordinal);
        }

        /// <summary>The active objects, each root's tree in turn, parents before their children.</summary>
        static IEnumerable<GameObject> InTreeOrder()
        {
            var stack = new Stack<Transform>(Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Reverse());
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (!t.gameObject.activeInHierarchy) continue;
                yield return t.gameObject;
                foreach (var child in t.Cast<Transform>().Reverse()) stack.Push(child);
            }
        }

        static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        public void Send(string path, string method, string arg)
        {
            var go = Find(path) ?? throw new ArgumentException("No active object at " + path);
            go.SendMessage(method, arg, SendMessageOptions.RequireReceiver);
        }

        /// <summary>A press of the button at the path: NGUI delivers OnClick to it.</summary>
        public void Press(string path)
        {
            var go = Find(path) ?? throw new ArgumentException("No active button at " + path);
            go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Types the text into the input at the path; on a drop-down, picks the item with that text.</summary>
        public void Type(string path, string text)
        {
            var go = Find(path) ?? throw new ArgumentException("No active input at " + path);
            var list = go.GetComponent<UIPopupList2>();
            if (list != null)
            {
                int item = list.items.IndexOf(text);
                if (item < 0) throw new ArgumentException("No item " + text + " in the drop-down at " + path);
                list.selectedId = item;
                return;
            }
            var input = go.GetComponent<UIInput2>() ?? throw new ArgumentException("No input at " + path);
            input.text = text;
        }

        public void Touch(float x, float y, TouchPhase phase)
        {
            Input.AddTouch(x, y, phase);
        }

        public void Key(KeyCode key)
        {
            Input.PressKey(key);
        }

        /// <summary>
        /// The app sent to the background for the given seconds and brought back, as the device does it:
        /// OnApplicationPause(true), the time passing (no frames run), then OnApplicationPause(false).
        /// </summary>
        public void Background(double seconds)
        {
            Player.Pause(true);
            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(seconds));
            Player.Pause(false);
        }

        /// <summary>
        /// The screen as text: the active pages and popups, and the text of every active label (shown with its
        /// parent's name) and the name of every on/off switch or tab sprite, in tree order.
        /// </summary>
        public string Show()
        {
            var sb = new StringBuilder();
            sb.AppendLine("== scene " + Application.loadedLevelName);
            var gui = GUIController.Instance;
            foreach (var root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
                ShowTree(root, gui, 0, sb);
            return sb.ToString();
        }

        static void ShowTree(Transform t, GUIController gui, int depth, StringBuilder sb)
        {
            if (!t.gameObject.activeInHierarchy) return;
            if (gui != null && t.parent != null && (t.parent.gameObject == gui.Page || t.parent.gameObject == gui.Popup))
            {
                sb.AppendLine(new string(' ', depth * 2) + (t.parent.gameObject == gui.Page ? "[page] " : "[popup] ") + t.name);
                depth++;
            }
            string text = null;
            var label = t.GetComponent<UILabel2>();
            if (label != null && label.enabled) text = label.text;
            var easy = t.GetComponent<EasyFontTextMesh>();
            if (easy != null && easy.enabled) text = easy.Text;
            var input = t.GetComponent<UIInput2>();
            if (input != null && input.enabled) text = input.text;
            var sprite = t.GetComponent<UISprite>();
            string spriteName = sprite != null && sprite.enabled ? sprite.spriteName ?? "" : "";
            if (spriteName.EndsWith("_on") || spriteName.EndsWith("_off")) text = spriteName;
            string name = t.parent != null ? t.parent.name + "/" + t.name : t.name;
            if (!string.IsNullOrEmpty(text)) sb.AppendLine(new string(' ', depth * 2) + name + ": " + text.Replace("\n", "\\n"));
            foreach (Transform child in t) ShowTree(child, gui, depth, sb);
        }

        public void Quit()
        {
            Player.Quit();
        }
    }
}
