// Stand-in for Unity's serializer as Instantiate and the scene loader use it: public and
// [SerializeField] fields are copied, arrays and lists as new copies, references inside the copied
// hierarchy pointed at the copies, other fields left at their initial values. Serialized strings,
// arrays, lists and [Serializable] classes are never null, as after Unity loads an object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class Cloner
    {
        class RefEq : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Component CreateComponent(Type type)
        {
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return (Component)Activator.CreateInstance(type, true);
            // A component without a parameterless constructor: built bare, then its nearest base
            // constructor runs so the engine's own fields start as usual.
            var c = (Component)FormatterServices.GetUninitializedObject(type);
            for (var t = type.BaseType; t != null; t = t.BaseType)
            {
                var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null) { ctor.Invoke(c, null); break; }
            }
            return c;
        }

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldSpace = true)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (srcGo == null)
            {
                var copy = (Object)CopyValue(original, original.GetType(), null, 0, true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(new RefEq());
            var pairs = new List<KeyValuePair<Component, Component>>();
            Host.BeginDefer();
            try
            {
                var root = CopyObject(srcGo, map, pairs);
                root.name = srcGo.name + "(Clone)";
                foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
                if (parent != null) root.transform.SetParent(parent, worldSpace && position == null);
                if (position != null) root.transform.position = position.Value;
                if (rotation != null) root.transform.rotation = rotation.Value;
                foreach (var p in pairs) Host.ComponentAdded(p.Value);
            }
            finally { Host.EndDefer(); }
            return (Object)map[original];
        }

        static GameObject CopyObject(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var dst = new GameObject(src.name);
            dst.layer = src.layer;
            dst.tag = src.tag;
            dst.activeSelfField = src.activeSelfField;
            if (src.transform is RectTransform) dst.transform.ReplaceWithRect();
            map[src] = dst;
            map[src.transform] = dst.transform;
            pairs.Add(new KeyValuePair<Component, Component>(src.transform, dst.transform));
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (var c in src.components.Skip(1))
            {
                if (c.destroyed) continue;
                var copy = CreateComponent(c.GetType());
                copy.gameObject = dst;
                dst.components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (var child in src.transform.children)
            {
                var childCopy = CopyObject(child.gameObject, map, pairs);
                childCopy.transform.parentField = dst.transform;
                dst.transform.children.Add(childCopy.transform);
            }
            return dst;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, 0, false));
            FillSerializedDefaults(dst);
        }

        static object CopyValue(object v, Type type, Dictionary<object, object> map, int depth, bool top)
        {
            if (v == null) return null;
            var uo = v as Object;
            if (uo != null && !top)
            {
                object mapped;
                return map != null && map.TryGetValue(uo, out mapped) ? mapped : v;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 10) return v;
            if (t.IsArray)
            {
                var a = (Array)v;
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map, depth + 1, false), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) list.Add(CopyValue(e, t.GetGenericArguments()[0], map, depth + 1, false));
                return list;
            }
            if (t.IsValueType && t.Namespace == "UnityEngine") return v;
            // The copy takes the value's runtime type, so a derived object in a field of a base
            // [Serializable] type keeps its own class and fields, while Unity stores such plain
            // classes as the field's declared type.
            object inst = top ? Activator.CreateInstance(t, true) : (t.IsValueType ? Activator.CreateInstance(t) : Activator.CreateInstance(t, true));
            foreach (var f in SerializedFields(t)) f.SetValue(inst, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1, false));
            return inst;
        }

        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (fieldCache)
            {
                FieldInfo[] fields;
                if (fieldCache.TryGetValue(type, out fields)) return fields;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType))
                            list.Add(f);
                return fieldCache[type] = list.ToArray();
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Arrays or lists whose elements are themselves arrays or lists pass this check and
            // get copied, while Unity does not serialize such nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            return (t.IsValueType && t.Namespace == "UnityEngine") || t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>Serialized strings read "", arrays and lists are empty, [Serializable] classes exist.</summary>
        internal static void FillSerializedDefaults(object obj, int depth = 0)
        {
            foreach (var f in SerializedFields(obj.GetType()))
            {
                if (f.GetValue(obj) != null) continue;
                var t = f.FieldType;
                if (t == typeof(string)) f.SetValue(obj, "");
                else if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType) f.SetValue(obj, Activator.CreateInstance(t));
                else if (!t.IsValueType && !typeof(Object).IsAssignableFrom(t) && depth < 7)
                {
                    var inst = Activator.CreateInstance(t, true);
                    FillSerializedDefaults(inst, depth + 1);
                    f.SetValue(obj, inst);
                }
            }
        }
    }
}
