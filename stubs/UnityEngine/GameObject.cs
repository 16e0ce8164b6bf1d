// Stand-in for the Unity engine: GameObject, a named node of the scene holding components.
// Prefab assets loaded by Resources are GameObjects outside the scene (isAsset): they get no lifecycle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        internal bool dontDestroyOnLoad;
        bool activeSelfValue = true;
        Transform transformValue;

        /// <summary>
        /// Any int is stored in this stub, while Unity accepts only layers 0 to 31 and logs an
        /// error for any other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string can be set in this stub, while Unity throws a UnityException for a tag that
        /// is not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset || Player.LoadingAsset;
            transformValue = new Transform();
            transformValue.AttachTo(this);
            components.Add(transformValue);
            if (!isAsset) Player.Register(this);
        }

        public Transform transform { get { return transformValue; } }
        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = transformValue; t != null; t = t.parent)
                    if (!t.gameObject.activeSelfValue) return false;
                return true;
            }
        }

        /// <summary>Legacy property: reads activeInHierarchy, sets like SetActive.</summary>
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            var before = Player.ActiveStates(this);
            activeSelfValue = value;
            Player.ActiveChanged(this, before);
        }

        public void SetActiveRecursively(bool state)
        {
            foreach (var t in transformValue.AllInTree()) t.gameObject.SetActive(state);
        }

        /// <summary>
        /// Any string is compared in this stub, while Unity logs an error when the tag is not
        /// defined in the project.
        /// </summary>
        public bool CompareTag(string t)
        {
            return tag == t;
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Cloner.FillDefaults(c, 0);
            c.AttachTo(this);
            components.Add(c);
            Player.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            return GetComponents(typeof(T)).Cast<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T), false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var t in transformValue.AllInTree())
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy && !isAsset) continue;
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            foreach (var t in transformValue.AllInTree())
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy && !isAsset) continue;
                list.AddRange(t.gameObject.GetComponents(type));
            }
            return list.ToArray();
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName)
        {
            BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object parameter)
        {
            BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = false;
            foreach (var t in transformValue.AllInTree().ToList())
                if (t.gameObject.activeInHierarchy) received |= Messages.Send(t.gameObject, methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        /// <summary>Finds an active object by name, or by path "Root/Child/Child".</summary>
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            if (slash >= 0)
            {
                string rootName = path.Substring(0, slash);
                foreach (var go in Player.SceneObjects())
                {
                    if (go.transform.parent != null || go.name != rootName || !go.activeInHierarchy) continue;
                    var t = go.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (var go in Player.SceneObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }


    }

    /// <summary>SendMessage delivery: every component of the object with a method of that name.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        internal static MethodInfo[] Find(Type type, string name)
        {
            MethodInfo[] found;
            if (cache.TryGetValue((type, name), out found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
                        && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
                        list.Add(m);
            }
            found = list.ToArray();
            cache[(type, name)] = found;
            return found;
        }

        internal static bool Send(GameObject go, string methodName, object value)
        {
            bool received = false;
            foreach (var c in go.components.ToList())
            {
                if (c.destroyed || !(c is MonoBehaviour)) continue;
                var methods = Find(c.GetType(), methodName);
                MethodInfo m = methods.FirstOrDefault(x => x.GetParameters().Length == 1 && Accepts(x.GetParameters()[0].ParameterType, value))
                    ?? methods.FirstOrDefault(x => x.GetParameters().Length == 0);
                if (m == null) continue;
                received = true;
                Invoke((MonoBehaviour)c, m, value);
            }
            return received;
        }

        static bool Accepts(Type parameter, object value)
        {
            if (value == null) return !parameter.IsValueType;
            return parameter.IsInstanceOfType(value);
        }

        internal static void Invoke(MonoBehaviour target, MethodInfo m, object value)
        {
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : new object[0];
            object result;
            try
            {
                result = m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return;
            }
            var routine = result as System.Collections.IEnumerator;
            if (routine != null) target.StartCoroutine(routine);
        }
    }
}
