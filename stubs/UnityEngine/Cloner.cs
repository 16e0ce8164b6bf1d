// Stand-in for the Unity engine: Instantiate's deep copy. It copies the object tree and its components with
// their serialized fields (public or [SerializeField]; not static, const, readonly or [NonSerialized]):
// primitives, strings, enums, structs, [Serializable] classes, lists and arrays of those, and references to
// engine objects, remapped to the copies when they point inside the copied tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceRoot == null)
            {
                // Copies every field, serialized or not, and leaves lists and class instances
                // shared with the original; Unity's Instantiate copies only the serialized data,
                // and copies it deeply.
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            GameObject result = null;
            Player.Build(() =>
            {
                bool wasLoading = Player.LoadingAsset;
                Player.LoadingAsset = false;
                try
                {
                    result = CopyTree(sourceRoot, map);
                    foreach (var pair in map.ToList())
                    {
                        var from = pair.Key as Component;
                        if (from == null || from is Transform) continue;
                        CopyFields(from, (Component)pair.Value, map);
                    }
                    result.name = sourceRoot.name + "(Clone)";
                    if (parent != null) result.transform.SetParent(parent, false);
                    if (position.HasValue) result.transform.position = position.Value;
                    if (rotation.HasValue) result.transform.rotation = rotation.Value;
                }
                finally
                {
                    Player.LoadingAsset = wasLoading;
                }
            });
            if (original is GameObject) return result;
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var b = c as Behaviour;
                var added = copy.AddComponent(c.GetType());
                if (b != null) ((Behaviour)added).SetEnabledSilently(b.enabled);
                map[c] = added;
            }
            foreach (var child in source.transform.children.ToList())
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            if (!source.activeSelf) copy.SetActive(false);
            return copy;
        }

        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] found;
            if (fieldCache.TryGetValue(type, out found)) return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && !engineBases.Contains(t); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!IsSerializableType(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            found = list.ToArray();
            fieldCache[type] = found;
            return found;
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            // Any non-generic struct counts here even without [Serializable]; Unity serializes a
            // custom struct only when it carries that attribute.
            if (t.IsValueType) return !t.IsGenericType || t.IsSerializable;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            return t.IsSerializable && !typeof(IEnumerable).IsAssignableFrom(t);
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, 0));
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            var obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type t = value.GetType();
            if (t.IsValueType || t == typeof(string)) return value;
            if (depth > 7) return null;
            var array = value as Array;
            if (array != null)
            {
                Type element = t.GetElementType();
                var copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), element, map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = t.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)value) copy.Add(CopyValue(item, element, map, depth + 1));
                return copy;
            }
            var instance = NewInstance(t);
            foreach (var f in SerializedFields(t))
                f.SetValue(instance, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
            return instance;
        }

        /// <summary>
        /// As Unity's serializer leaves no serialized field null: an empty string, list or array and a new
        /// instance of a [Serializable] class (references to engine objects stay null).
        /// </summary>
        internal static void FillDefaults(object target, int depth)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (!t.IsValueType && !typeof(Object).IsAssignableFrom(t) && depth < 7)
                {
                    var instance = NewInstance(t);
                    FillDefaults(instance, depth + 1);
                    f.SetValue(target, instance);
                }
            }
        }

        internal static object NewInstance(Type t)
        {
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
