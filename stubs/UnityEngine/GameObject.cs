// Stands in for UnityEngine.GameObject: a named, tagged, activatable holder of components with a Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool prefab;               // a template root made by Engine.CreatePrefab
        internal bool dontDestroyOnLoad;
        Transform transformField;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        // A RectTransform among the types replaces the Transform.
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tag = "Untagged";
            Engine.objects.Add(this);
            transformField = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(transformField);
            foreach (Type t in components)
                if (t != typeof(RectTransform)) AddComponent(t);
        }

        /// <summary>
        /// Any string is accepted and kept; Unity's tag setter throws a UnityException for a tag
        /// that is not defined in the project.
        /// </summary>
        public string tag { get; set; }

        public Transform transform { get { return transformField; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelfField; } internal set { activeSelfField = value; } }

        public bool activeInHierarchy
        {
            get { return activeSelfField && ((object)transformField.parentField == null || transformField.parentField.gameObject.activeInHierarchy); }
        }

        internal bool IsPrefab { get { return transformField.root.gameObject.prefab; } }

        // In the running scene and active: wakes, updates, is found.
        internal bool IsLive { get { return !destroyed && activeInHierarchy && !IsPrefab; } }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool wasLive = IsLive;
            activeSelfField = value;
            if (!wasLive && IsLive) Engine.WakeTree(this);
            else if (wasLive && !IsLive) Engine.SleepTree(this);
        }

        internal void Attach(Component c)
        {
            c.gameObjectField = this;
            components.Add(c);
            Engine.components.Add(c);
            if (c is Camera cam) Engine.cameras.Add(cam);
            if (c is Collider2D col) Engine.colliders.Add(col);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // AddComponent<RectTransform>() replaces the Transform (keeping its values, parent and children).
        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            if (c is RectTransform rt && !(transformField is RectTransform))
            {
                Transform old = transformField;
                rt.gameObjectField = this;
                rt.CopyLocal(old);
                rt.ReplaceInHierarchy(old);
                components[components.IndexOf(old)] = rt;
                Engine.components[Engine.components.IndexOf(old)] = rt;
                old.destroyed = true;
                transformField = rt;
                return rt;
            }
            Attach(c);
            if (IsLive) Engine.WakeComponent(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
                if (c is T t) found.Add(t);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default(T);
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transformField.children)
            {
                T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(GetComponents<T>());
            foreach (Transform child in transformField.children)
                child.gameObject.CollectInChildren(found, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transformField; (object)t != null; t = t.parentField)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }
    }
}
