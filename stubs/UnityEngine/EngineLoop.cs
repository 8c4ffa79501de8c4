// Stand-in for the Unity player's frame loop (not Unity's code): the one class the host calls to
// register scenes, feed input and run frames, and to read what a frame drew.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>A GUI control or drawing of the last frame, in GUI coordinates (y down).</summary>
        public sealed class GuiItem
        {
            public string Kind;
            public Rect Rect;
            public string Content;
            public float Alpha;
            public string Skin;
        }

        /// <summary>What one GL.Begin / GL.End pair drew.</summary>
        public sealed class GlShape
        {
            public int Mode;
            public List<Vector3> Vertices = new List<Vector3>();
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<GuiItem> gui = new List<GuiItem>();
        internal static readonly List<GlShape> shapes = new List<GlShape>();
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static string pendingScene;
        internal static AsyncOperation pendingOperation;
        internal static string activeScene = string.Empty;

        /// <summary>Exceptions thrown by the scripts' messages, logged and passed over as Unity does.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static IReadOnlyList<GuiItem> Gui { get { return gui; } }

        public static IReadOnlyList<GlShape> Shapes { get { return shapes; } }

        /// <summary>True while a scene load is pending or a coroutine is running.</summary>
        public static bool Busy { get { return pendingScene != null || coroutines.Any(c => !c.finished && c.owner != null); } }

        /// <summary>The host's builder stands in for the scene file of that name.</summary>
        public static void RegisterScene(string name, Action build) { builders[name] = build; }

        /// <summary>Pointer state for the next frame, in screen coordinates (y up).</summary>
        public static void SetPointer(bool down, float x, float y)
        {
            Input.mouseDown = down;
            Input.position = new Vector3(x, y, 0);
        }

        public static void PressKey(KeyCode key) { Input.keys.Add(key); }

        /// <summary>Destroys every object and forgets pending work, so a test starts from nothing.</summary>
        public static void Reset()
        {
            foreach (GameObject o in objects.ToList()) { DestroyNow(o); }
            objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            gui.Clear();
            shapes.Clear();
            Errors.Clear();
            pendingScene = null;
            pendingOperation = null;
            activeScene = string.Empty;
            GUIUtility.hotControl = 0;
            Input.mouseDown = Input.wasDown = false;
            Input.keys.Clear();
        }

        public static void LoadNow(string name)
        {
            SceneManager.LoadScene(name);
            LoadPendingScene();
        }

        public static void Frame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;

            // Start runs before a behaviour's first update; a Start may add behaviours of its own.
            for (int pass = 0; pass < 10; pass++)
            {
                List<MonoBehaviour> fresh = Behaviours().Where(b => !b.started).ToList();
                if (fresh.Count == 0) { break; }
                foreach (MonoBehaviour b in fresh)
                {
                    if (b.destroyed) { continue; }
                    b.started = true;
                    Send(b, "Start");
                }
                Flush();
            }

            // Unity may run FixedUpdate zero or several times in a frame, as the fixed timestep
            // requires; here it runs exactly once per frame, just before Update.
            Phase("FixedUpdate");
            Phase("Update");

            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.finished || c.owner == null) { continue; }
                if (c.Ready) { Run(() => c.Step()); }
            }
            coroutines.RemoveAll(c => c.finished || c.owner == null);
            Flush();

            gui.Clear();
            // Unity calls OnGUI several times a frame, once per GUI event such as layout and
            // repaint; here each started behaviour gets one call per frame, in object order.
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started))
            {
                // Each OnGUI starts from the default skin and colour, as in Unity.
                GUI.BeginFrame();
                if (!b.destroyed) { Send(b, "OnGUI"); }
            }
            Flush();
            if (!Input.GetMouseButton(0)) { GUIUtility.hotControl = 0; }

            shapes.Clear();
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started && b.GetComponent<Camera>() != null).ToList())
            {
                Send(b, "OnPostRender");
            }
            Flush();

            LoadPendingScene();

            Input.wasDown = Input.mouseDown;
            Input.keys.Clear();
        }

        private static void LoadPendingScene()
        {
            if (pendingScene == null) { return; }
            string name = pendingScene;
            pendingScene = null;
            // Root objects are destroyed and activeScene is set before the builder is looked up,
            // so an unregistered name leaves an empty scene; Unity logs an error and keeps the
            // current scene.
            foreach (GameObject o in LiveObjects().Where(o => o.transform.parent == null && !o.keep).ToList()) { DestroyNow(o); }
            activeScene = name;
            if (builders.TryGetValue(name, out Action build)) { build(); }
            else { Debug.Log("Scene '" + name + "' couldn't be loaded: no builder is registered."); }
            if (pendingOperation != null) { pendingOperation.isDone = true; pendingOperation = null; }
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(o => !o.destroyed);
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return LiveObjects().SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => !b.destroyed).ToList();
        }

        private static void Phase(string message)
        {
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started))
            {
                if (!b.destroyed) { Send(b, message); }
            }
            Flush();
        }

        /// <summary>Calls a script's own message method, found by name as Unity does.</summary>
        internal static void Send(Component target, string message, params object[] args)
        {
            Type type = target.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                messages[(type, message)] = method;
            }
            if (method != null) { Run(() => method.Invoke(target, args)); }
        }

        private static void Run(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Errors.Add(inner);
                Console.WriteLine(inner.GetType().Name + ": " + inner.Message + Environment.NewLine + inner.StackTrace);
            }
        }

        internal static void Flush()
        {
            while (destroyQueue.Count > 0)
            {
                List<Object> queue = destroyQueue.ToList();
                destroyQueue.Clear();
                foreach (Object o in queue) { DestroyNow(o); }
            }
        }

        /// <summary>
        /// No OnDisable or OnDestroy message is sent, unlike Unity, which calls OnDestroy on each
        /// script it destroys.
        /// </summary>
        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed) { return; }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) { DestroyNow(child.gameObject); }
                go.transform.parent?.children.Remove(go.transform);
                foreach (Component c in go.components) { c.destroyed = true; }
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Transform t)
            {
                DestroyNow(t.gameObject);
            }
            else
            {
                obj.destroyed = true;
                (obj as Component)?.gameObject.components.Remove((Component)obj);
            }
        }
    }
}
