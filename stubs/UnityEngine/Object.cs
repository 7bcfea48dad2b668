// Stands in for UnityEngine.Object: names, Instantiate, Destroy, the Find functions, and destroyed objects comparing equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal readonly int id = ++lastId;   // creation order
        internal bool destroyed;
        string objectName;

        protected Object() { }

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

        public override int GetHashCode() { return id; }

        public static GameObject Instantiate(GameObject original) { return Instantiate<GameObject>(original); }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return (T)(Object)Cloner.CloneGameObject(go, null);
            if (original is Component c)
            {
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                Cloner.CloneGameObject(c.gameObject, map);
                return (T)map[c];
            }
            var copy = (T)Cloner.CopyObject(original, null);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        public static void Destroy(Object obj)
        {
            if (obj) Engine.MarkForDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if ((object)go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T found in Find<T>()) return found;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return new List<T>(Find<T>()).ToArray();
        }

        static IEnumerable<T> Find<T>() where T : Object
        {
            if (typeof(T) == typeof(GameObject))
            {
                foreach (GameObject go in Engine.objects.ToArray())
                    if (go.IsLive) yield return (T)(Object)go;
                yield break;
            }
            foreach (Component c in Engine.components.ToArray())
                if (c is T t && !c.destroyed && c.gameObject.IsLive) yield return t;
        }
    }

    // Copies objects for Instantiate, pointing references inside the original hierarchy at the copy's own parts.
    static class Cloner
    {
        internal static GameObject CloneGameObject(GameObject original, Dictionary<object, object> map)
        {
            map = map ?? new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CreateTree(original, null, map, pairs);
            clone.name = original.name + "(Clone)";
            Transform from = original.transform;
            clone.transform.localPosition = from.position;   // a root copy of a child keeps its world values
            clone.transform.localScale = from.lossyScale;
            clone.transform.localEulerAngles = from.eulerAngles;
            foreach (var pair in pairs) CopyFields(pair.Key, pair.Value, map);
            if (clone.IsLive) Engine.WakeTree(clone);
            return clone;
        }

        static GameObject CreateTree(GameObject original, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(original.name, original.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.activeSelf = original.activeSelf;
            go.tag = original.tag;
            map[original] = go;
            Transform from = original.transform, to = go.transform;
            map[from] = to;
            to.CopyLocal(from);
            if ((object)parent != null) to.AttachTo(parent);
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in from.children)
                CreateTree(child.gameObject, to, map, pairs);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabledField = b.enabledField;
            CopyDeclaredFields(from, to, map);
        }

        static bool IsStandIn(Type t) { return t.Assembly == typeof(Object).Assembly; }

        // Copies the fields of the types below this engine's base classes: all of them for the stand-in's own types, the serialized ones for scripts.
        static void CopyDeclaredFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool all = IsStandIn(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!all && (f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))) continue;
                    object value = f.GetValue(from), copy = CopyValue(value, map);
                    // a shared object the serializer can't carry (a Dictionary, a helper class) stays the clone's own, as a script's is in Unity
                    if (copy == value && value != null && !(value is Object || value is string) && !f.FieldType.IsValueType && (!all || f.GetValue(to) != null)) continue;
                    f.SetValue(to, copy);
                }
            }
        }

        internal static object CopyObject(object original, Dictionary<object, object> map)
        {
            Type t = original.GetType();
            object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyDeclaredFields(original, copy, map);
            return copy;
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object o)
                return map != null && map.TryGetValue(o, out object mapped) ? mapped : value;
            Type t = value.GetType();
            if (value is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) list.Add(CopyValue(item, map));
                return list;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System")) return CopyObject(value, map);
            return value;
        }
    }
}
