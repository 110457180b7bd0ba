// Stand-in for the Unity player loop (not the real engine), and the one entry point the host uses:
// register scene builders, load the first scene, run frames, inject input, reset the world.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float Step = 1f / 60;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static string pendingScene;
        internal static AsyncOperation pendingLoad;
        internal static bool building, running;

        public static bool quit { get; internal set; }
        public static Texture2D Cursor { get; internal set; }

        public static IEnumerable<AudioClip> Sounds() => Object.FindObjectsOfType<AudioSource>().SelectMany(s => s.playing);

        public static void Scene(string name, Action build) => scenes[name] = build;

        // Marks a built object as a prefab: kept out of the world, never woken, found or unloaded.
        public static GameObject Asset(GameObject prefab)
        {
            prefab.asset = true;
            return prefab;
        }

        public static void Load(string name)
        {
            running = true;
            Build(name);
        }

        public static void Run(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds / Step); i > 0 && !quit; i--) Frame();
        }

        public static void Pointer(float x, float y) => Input.mousePosition = new Vector3(x, y, 0);

        public static void Key(KeyCode key, bool down) => (down ? Input.down : Input.up).Add(key);

        public static void Reset()
        {
            foreach (var go in objects)
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            pendingScene = null;
            running = quit = false;
            Time.now = Time.unscaledNow = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Input.down.Clear();
            Input.up.Clear();
            Input.mousePosition = Vector3.zero;
            Screen.fullScreen = true;
            Cursor = null;
            PlayerPrefs.path = null;
            Debug.last = null;
            Debug.repeats = 0;
            Steamworks.SteamClient.Shutdown();
            Steamworks.Data.Achievement.achieved.Clear();
        }

        public static void Frame()
        {
            Time.frameCount++;
            // Unity measures deltaTime from real elapsed time. This stub always uses 1/60 s scaled
            // by timeScale, so every frame is the same length.
            Time.deltaTime = Step * Time.timeScale;
            Time.now += Time.deltaTime;
            Time.unscaledNow += Step;
            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                foreach (var root in SceneObjects().Where(go => go.transform.parent is null && !go.kept).ToList()) DestroyNow(root);
                Build(name);
                pendingLoad.isDone = true;
            }
            foreach (var b in Behaviours(false))
            {
                if (b.started || !b.isActiveAndEnabled) continue;
                b.started = true;
                Call(b, "Start");
            }
            if (Time.timeScale > 0)
            {
                // Unity runs FixedUpdate on its own fixed clock, zero or several times per frame.
                // Here it runs exactly once per frame while timeScale is above zero.
                foreach (var b in Behaviours(true)) Call(b, "FixedUpdate");
                foreach (var body in Object.FindObjectsOfType<Rigidbody2D>()) body.Simulate(Time.deltaTime);
            }
            if (Input.GetKeyDown(KeyCode.Mouse0))
                foreach (var player in Object.FindObjectsOfType<PlayerInput>().Where(p => p.enabled))
                    player.actions.Press();
            foreach (var b in Behaviours(true)) Call(b, "Update");
            Resume(false);
            foreach (var b in Behaviours(true)) Call(b, "LateUpdate");
            Resume(true);
            foreach (var go in destroyQueue.OfType<GameObject>().ToList()) DestroyNow(go);
            destroyQueue.Clear();
            coroutines.RemoveAll(c => c.done || !c.owner);
            Input.down.Clear();
            Input.up.Clear();
        }

        internal static void Quit()
        {
            foreach (var b in Behaviours(false).Where(b => b.awake)) Call(b, "OnApplicationQuit");
            quit = true;
            running = false;
        }

        static void Build(string name)
        {
            int first = objects.Count;
            building = true;
            try { scenes[name](); }
            finally { building = false; }
            var built = objects.Skip(first).ToList();
            foreach (var go in built)
                foreach (var c in go.components) Serialization.FillDefaults(c);
            foreach (var go in built)
                if (!go.isAsset && go.activeInHierarchy)
                    foreach (var c in go.components.ToList()) Wake(c);
        }

        static void Resume(bool endOfFrame)
        {
            foreach (var c in coroutines.ToList())
                if (c.Ready(endOfFrame)) c.Step();
        }

        internal static IEnumerable<GameObject> SceneObjects() => objects.Where(go => !go.destroyed && !go.isAsset);

        static List<MonoBehaviour> Behaviours(bool started) =>
            SceneObjects().SelectMany(go => go.components.OfType<MonoBehaviour>()).Where(b => !started || b.started).ToList();

        internal static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform.children.ToList())
                foreach (var go in Tree(child.gameObject)) yield return go;
        }

        internal static void Wake(GameObject go)
        {
            if (building || go.isAsset) return;
            foreach (var obj in Tree(go).Where(o => o.activeInHierarchy).ToList())
                foreach (var c in obj.components.ToList()) Wake(c);
        }

        internal static void Wake(Component c)
        {
            if (!c.go.activeInHierarchy) return;
            if (!c.awake)
            {
                c.awake = true;
                Call(c, "Awake");
            }
            if (c is Behaviour b && b.enabled) Call(c, "OnEnable");
        }

        internal static void Disable(GameObject go)
        {
            foreach (var obj in Tree(go).Where(o => o.activeInHierarchy).ToList())
                foreach (var c in obj.components.OfType<Behaviour>())
                {
                    if (c.awake && c.enabled) Call(c, "OnDisable");
                    foreach (var routine in coroutines.Where(r => r.owner == c)) routine.done = true;
                }
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            if (go.activeInHierarchy && !go.isAsset) Disable(go);
            foreach (var obj in Tree(go).ToList())
            {
                foreach (var c in obj.components.Where(c => c.awake)) Call(c, "OnDestroy");
                foreach (var c in obj.components) c.destroyed = true;
                obj.destroyed = true;
            }
            go.transform.m_Parent?.children.Remove(go.transform);
            objects.RemoveAll(o => o.destroyed);
        }

        // Calls a message such as Awake or Update by name, as Unity does; an exception is logged.
        internal static void Call(Component c, string message)
        {
            if (!(c is MonoBehaviour) || c.destroyed) return;
            if (message != "Awake" && message != "OnDisable" && message != "OnDestroy" && !((Behaviour)c).isActiveAndEnabled) return;
            var type = c.GetType();
            if (!methods.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, message)] = method;
            }
            // The returned value is dropped, so a Start declared as an IEnumerator does not run as
            // a coroutine in this stub, unlike Unity, which starts it as one.
            try { method?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
