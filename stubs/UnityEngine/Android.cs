// Stand-in for the Unity engine: the Android bridge (AndroidJavaClass, AndroidJavaObject, AndroidJNI).
// A Java class name resolves to a C# stand-in class marked [JavaClass("SimpleName")] (the part of the Java name
// after the last dot); calls invoke its static or instance methods by name. A stand-in answers the game through
// AndroidBridge.UnitySendMessage, delivered on the next frame as the plug-in's UnitySendMessage is.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class JavaClassAttribute : Attribute
    {
        public JavaClassAttribute(string simpleName) { SimpleName = simpleName; }
        public string SimpleName { get; }
    }

    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public static class AndroidBridge
    {
        static Dictionary<string, Type> classes;

        internal static Type Resolve(string className)
        {
            if (classes == null)
            {
                classes = new Dictionary<string, Type>();
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                    {
                        var a = t.GetCustomAttribute<JavaClassAttribute>();
                        if (a != null) classes[a.SimpleName] = t;
                    }
                }
            }
            // Only the name after the last dot is matched, so classes in different packages with
            // one simple name collide, and the last type found with that name wins; Unity's bridge
            // looks up the full Java name.
            string simple = className.Substring(className.LastIndexOf('.') + 1);
            Type found;
            if (!classes.TryGetValue(simple, out found))
                throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            return found;
        }

        /// <summary>As the plug-ins' UnitySendMessage: the message reaches the named object on the next frame.</summary>
        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            Player.RunOnMainThread(() =>
            {
                var go = GameObject.Find(objectName);
                if (go == null) Debug.LogWarning("UnitySendMessage: no object named " + objectName);
                else go.SendMessage(methodName, message, SendMessageOptions.DontRequireReceiver);
            });
        }

        internal static object Invoke(Type type, object target, string methodName, object[] args)
        {
            var flags = BindingFlags.Public | BindingFlags.NonPublic | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            // The first method with that name and argument count is taken, whatever the argument
            // types; Unity's bridge picks the Java method whose signature fits the arguments'
            // types.
            var m = type.GetMethods(flags).FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            if (m == null)
                throw new AndroidJavaException("java.lang.NoSuchMethodError: " + type.Name + "." + methodName);
            return m.Invoke(target, args);
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal readonly Type javaType;
        internal readonly object instance;

        public AndroidJavaObject(string className, params object[] args)
        {
            javaType = AndroidBridge.Resolve(className);
            instance = Activator.CreateInstance(javaType, args);
        }

        internal AndroidJavaObject(Type type, object instance)
        {
            javaType = type;
            this.instance = instance;
        }

        static object Unwrap(object a)
        {
            var o = a as AndroidJavaObject;
            return o != null ? o.instance : a;
        }

        static T Wrap<T>(object result)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
                return result == null ? default(T) : (T)(object)new AndroidJavaObject(result.GetType(), result);
            return result == null ? default(T) : (T)result;
        }

        public void Call(string methodName, params object[] args)
        {
            AndroidBridge.Invoke(javaType, instance, methodName, args.Select(Unwrap).ToArray());
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Wrap<T>(AndroidBridge.Invoke(javaType, instance, methodName, args.Select(Unwrap).ToArray()));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            AndroidBridge.Invoke(javaType, null, methodName, args.Select(Unwrap).ToArray());
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Wrap<T>(AndroidBridge.Invoke(javaType, null, methodName, args.Select(Unwrap).ToArray()));
        }

        public T GetStatic<T>(string fieldName)
        {
            var p = javaType.GetProperty(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            object v = p != null ? p.GetValue(null) : javaType.GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null);
            return Wrap<T>(v);
        }

        public T Get<T>(string fieldName)
        {
            var p = javaType.GetProperty(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            object v = p != null ? p.GetValue(instance) : javaType.GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(instance);
            return Wrap<T>(v);
        }

        /// <summary>
        /// Nothing is released here; Unity's Dispose frees the Java reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(AndroidBridge.Resolve(className), null) { }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
    }
}
