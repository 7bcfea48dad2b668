// Not Unity API: the host side of the engine stand-in (object registry, frame loop, messages); the start program and tests drive the engine through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();       // creation order, prefabs included
        internal static readonly List<Component> components = new List<Component>();      // creation order
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static List<Component> deferred;     // components to wake once the running scene builder returns
        static bool inStep;
        static string pendingScene;

        // Rethrow the exceptions of scripts' messages and coroutines instead of printing them (for tests).
        public static bool throwOnScriptError;

        public static bool quitRequested { get; internal set; }

        public static int frameCount { get; private set; }

        public static void Reset()
        {
            foreach (GameObject go in objects) go.destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            objects.Clear();
            components.Clear();
            cameras.Clear();
            colliders.Clear();
            pendingDestroy.Clear();
            Coroutine.running.Clear();
            deferred = null;
            pendingScene = null;
            frameCount = 0;
            quitRequested = false;
            Time.Reset();
            Input.Reset();
            Social.Reset();
            SceneManager.activeScene = "";
        }

        public static GameObject CreatePrefab(string name)
        {
            return new GameObject(name) { prefab = true };
        }

        public static IEnumerable<GameObject> SceneObjects()
        {
            return objects.FindAll(go => !go.destroyed && !go.IsPrefab);
        }

        public static void Run(float seconds)
        {
            double end = Time.unscaledTimeDouble + seconds;
            while (!quitRequested && Time.unscaledTimeDouble < end - 1e-9) Step();
        }

        public static void Step()
        {
            inStep = true;
            try
            {
                foreach (Component c in components.ToArray())
                    if (!c.started && c.enabledState && !c.destroyed)
                    {
                        c.started = true;
                        Send(c, START);
                    }
                foreach (Component c in components.ToArray())
                    if (c.started && c.enabledState && !c.destroyed) Send(c, UPDATE);
                Coroutine.Tick();
                foreach (Component c in components.ToArray())
                    if (c.started && c.enabledState && !c.destroyed) Send(c, LATEUPDATE);
                // OnMouseOver is sent here after LateUpdate, whereas Unity handles its OnMouse
                // events in the input phase, before Update.
                MouseOver();
                FlushDestroy();
            }
            finally { inStep = false; }
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
            }
            Time.Advance();
            Input.EndFrame();
            frameCount++;
        }

        // The frame a coroutine started now counts as having run in.
        internal static int CurrentFrame { get { return inStep ? frameCount : frameCount - 1; } }

        static void MouseOver()
        {
            Camera cam = Camera.main;
            if ((object)cam == null) return;
            RaycastHit2D hit = Physics2D.Raycast(cam.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
            if (!hit) return;
            foreach (Component c in hit.collider.gameObject.components.ToArray())
                if (c.enabledState && !c.destroyed) Send(c, ONMOUSEOVER);
        }

        // Loads now from the host, at the end of the frame from a script (as Unity does).
        internal static void LoadScene(string name)
        {
            if (inStep) { pendingScene = name; return; }
            Action builder;
            if (!SceneManager.scenes.TryGetValue(name, out builder))
            {
                LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && (object)go.transform.parentField == null && !go.prefab && !go.dontDestroyOnLoad) DestroyNow(go);
            FlushDestroy();
            SceneManager.activeScene = name;
            deferred = new List<Component>();
            List<Component> toWake;
            try { builder(); }
            finally
            {
                toWake = deferred;
                deferred = null;
            }
            foreach (Component c in toWake)
                if (!c.destroyed && c.gameObject.IsLive) WakeComponent(c);
        }

        // Awake (once), then OnEnable if enabled; deferred while a scene builder runs.
        internal static void WakeComponent(Component c)
        {
            if (deferred != null) { deferred.Add(c); return; }
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, AWAKE);
                if (c.destroyed || !c.gameObject.IsLive) return;
            }
            if (!c.enabledState && (!(c is Behaviour b) || b.enabledField))
            {
                c.enabledState = true;
                Send(c, ONENABLE);
            }
        }

        internal static void DisableComponent(Component c)
        {
            if (!c.enabledState) return;
            c.enabledState = false;
            Send(c, ONDISABLE);
        }

        // The GameObject came to life: wakes its components, then its active children.
        internal static void WakeTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.IsLive) return;
                WakeComponent(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && go.IsLive) WakeTree(child.gameObject);
        }

        // The GameObject went inactive: OnDisable and its scripts' coroutines stop, children included.
        internal static void SleepTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) DisableComponent(c);
            Coroutine.Stop(co => ReferenceEquals(co.owner.gameObject, go));
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) SleepTree(child.gameObject);
        }

        internal static void MarkForDestroy(Object o)
        {
            if (!pendingDestroy.Exists(p => ReferenceEquals(p, o))) pendingDestroy.Add(o);
        }

        static void FlushDestroy()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
            objects.RemoveAll(go => go.destroyed);
            components.RemoveAll(c => c.destroyed);
            cameras.RemoveAll(c => c.destroyed);
            colliders.RemoveAll(c => c.destroyed);
            Coroutine.Stop(co => co.owner.destroyed);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                var tree = new List<GameObject>();
                Collect(go, tree);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray()) DisableComponent(c);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        if (c.awoken && !c.destroyed) Send(c, ONDESTROY);
                Transform parent = go.transform.parentField;
                if ((object)parent != null) parent.children.Remove(go.transform);
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                }
            }
            else if (o is Component c)
            {
                DisableComponent(c);
                if (c.awoken) Send(c, ONDESTROY);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, tree);
        }

        internal static void ScriptError(Exception e)
        {
            if (throwOnScriptError) ExceptionDispatchInfo.Capture(e).Throw();
            Console.Error.WriteLine(e);
        }

        internal static void LogError(string message)
        {
            Console.Error.WriteLine(message);
        }

        // The messages sent by name, found by reflection on each script type.
        const int AWAKE = 0, ONENABLE = 1, START = 2, UPDATE = 3, LATEUPDATE = 4, ONDISABLE = 5, ONDESTROY = 6, ONMOUSEOVER = 7;
        /// <summary>
        /// Only these eight messages are ever sent here; Unity also sends others, such as
        /// FixedUpdate and the physics callbacks.
        /// </summary>
        static readonly string[] messageNames = { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "OnDisable", "OnDestroy", "OnMouseOver" };
        static readonly Dictionary<Type, MethodInfo[]> messageMethods = new Dictionary<Type, MethodInfo[]>();

        internal sealed class Messages
        {
            internal readonly Action[] actions = new Action[messageNames.Length];
        }

        static void Send(Component c, int message)
        {
            if (c.messages == null) c.messages = Bind(c);
            Action a = c.messages.actions[message];
            if (a == null) return;
            try { a(); }
            catch (Exception e) { ScriptError(e); }
        }

        static Messages Bind(Component c)
        {
            Type type = c.GetType();
            MethodInfo[] methods;
            if (!messageMethods.TryGetValue(type, out methods))
            {
                methods = new MethodInfo[messageNames.Length];
                for (int i = 0; i < methods.Length; i++) methods[i] = FindMessage(type, messageNames[i]);
                messageMethods[type] = methods;
            }
            var m = new Messages();
            for (int i = 0; i < methods.Length; i++)
            {
                MethodInfo mi = methods[i];
                if (mi == null) continue;
                if (mi.ReturnType == typeof(void)) m.actions[i] = (Action)mi.CreateDelegate(typeof(Action), c);
                else
                {
                    var routine = (Func<IEnumerator>)mi.CreateDelegate(typeof(Func<IEnumerator>), c);
                    m.actions[i] = () => ((MonoBehaviour)c).StartCoroutine(routine());   // IEnumerator Start()
                }
            }
            return m;
        }

        static MethodInfo FindMessage(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                MethodInfo mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (mi != null && (mi.ReturnType == typeof(void) || (name == "Start" && mi.ReturnType == typeof(IEnumerator) && typeof(MonoBehaviour).IsAssignableFrom(type))))
                    return mi;
            }
            return null;
        }
    }
}
