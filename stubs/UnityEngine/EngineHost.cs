// The host side of the engine stand-in: what Unity's player does around the game's scripts.
// One Frame() call runs one frame; the host registers prefabs and scenes (Unity's assets), points the
// asset folder, prints the screen and plays the player's hands (click, type, key).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        internal static readonly List<Action> frameStart = new List<Action>();
        internal static int buildingAssets;
        private static int suspended;
        private static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly HashSet<string> keysDown = new HashSet<string>();

        /// <summary>The folder holding the assets that Resources and the addressables stand-in load.</summary>
        public static string AssetFolder { get; set; } = "Assets";
        /// <summary>Every line the game logged: "Log: ...", "Warning: ...", "Error: ...".</summary>
        public static readonly List<string> Logs = new List<string>();
        /// <summary>When set, each log line is also written to the console.</summary>
        public static bool EchoLogs { get; set; }
        public static int FrameCount { get; private set; }
        public static bool QuitRequested { get; internal set; }
        /// <summary>Raised for each key the host presses (InputAction bindings listen to it).</summary>
        internal static event Action<string> KeyPressed;

        internal static bool LifecycleSuspended => suspended > 0;

        internal static IDisposable SuspendLifecycle()
        {
            suspended++;
            return new Scope(() => suspended--);
        }

        /// <summary>A new empty world: no objects, time 0, no prefs, no registrations.</summary>
        public static void Reset()
        {
            foreach (GameObject go in AllSceneObjects()) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            roots.Clear();
            pendingDestroy.Clear();
            pendingStart.Clear();
            frameStart.Clear();
            prefabBuilders.Clear();
            prefabs.Clear();
            scenes.Clear();
            keysDown.Clear();
            Logs.Clear();
            KeyPressed = null;
            Time.Reset();
            PlayerPrefs.DeleteAll();
            SceneManager.Reset();
            AsyncOperation.ResetAll();
            Screen.Reset();
            InputSystem.Pointer.current.position.value = Vector2.zero;
            FrameCount = 0;
            QuitRequested = false;
            buildingAssets = 0;
            suspended = 0;
        }

        /// <summary>Registers the builder of the prefab at a Resources path (or addressables key); it builds once, as an asset.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            prefabBuilders[path] = build;
            prefabs.Remove(path);
        }

        /// <summary>Registers a scene: loading it clears the scene (but DontDestroyOnLoad objects) and runs the builder.</summary>
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        internal static bool HasScene(string name) => scenes.ContainsKey(name);
        internal static void BuildScene(string name) => scenes[name]();

        /// <summary>The prefab registered at that path, built on first use; null when none is.</summary>
        public static GameObject GetPrefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject p) && p) return p;
            if (!prefabBuilders.TryGetValue(path, out Func<GameObject> build)) return null;
            GameObject built;
            buildingAssets++;
            try { built = build(); }
            finally { buildingAssets--; }
            roots.Remove(built);
            Transform.MarkAsset(built, true);
            return prefabs[path] = built;
        }

        /// <summary>Loads the asset at key from a folder: a registered prefab, else a file "key.any-ext" (Sprite, AudioClip, Font, TextAsset by type; a GameObject file is an empty prefab); null when missing.</summary>
        public static Object LoadAssetFile(string folder, string key, Type type)
        {
            if (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = GetPrefab(key);
                if (prefab == null && FindFile(folder, key) != null)
                {
                    RegisterPrefab(key, () => new GameObject(Path.GetFileName(key)));
                    prefab = GetPrefab(key);
                }
                if (prefab == null) return null;
                return type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
            }
            string file = FindFile(folder, key);
            if (file == null) return null;
            string assetName = Path.GetFileName(key);
            if (type == typeof(TextAsset)) return new TextAsset(File.ReadAllText(file)) { name = assetName };
            if (type == typeof(Object)) return new Sprite { name = assetName };
            if (typeof(Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var o = (Object)Activator.CreateInstance(type);
                o.name = assetName;
                return o;
            }
            return null;
        }

        private static string FindFile(string folder, string key)
        {
            string path = Path.Combine(folder ?? ".", key);
            string dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir)) return null;
            string file = Path.GetFileName(path);
            return Directory.EnumerateFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == file && !f.EndsWith(".meta"));
        }

        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            var result = new List<GameObject>();
            foreach (GameObject root in roots) Walk(root, result);
            return result;
        }

        private static void Walk(GameObject go, List<GameObject> result)
        {
            if (!go.InScene) return;
            result.Add(go);
            foreach (Transform child in go.transform.children) Walk(child.gameObject, result);
        }

        /// <summary>Runs one frame of dt seconds (scaled by Time.timeScale).</summary>
        public static void Frame(float dt = 1f / 60f)
        {
            FrameCount++;
            Time.Advance(dt);
            foreach (Action a in frameStart.ToList()) { frameStart.Remove(a); a(); }
            SceneManager.RunPending();
            AsyncOperation.CompleteDue();
            foreach (string key in keysDown.ToList()) KeyPressed?.Invoke(key);
            RunStarts();
            ForEachBehaviour(mb => Coroutines(mb, Coroutine.Phase.FixedUpdate));
            ForEachBehaviour(mb => { if (mb.enabledRun && mb.started) Lifecycle.Send(mb, "Update"); });
            RunStarts();
            ForEachBehaviour(mb => Coroutines(mb, Coroutine.Phase.Frame));
            ForEachBehaviour(mb => { if (mb.enabledRun && mb.started) Lifecycle.Send(mb, "LateUpdate"); });
            ForEachBehaviour(mb => Coroutines(mb, Coroutine.Phase.EndOfFrame));
            keysDown.Clear();
            FlushDestroy();
        }

        /// <summary>Runs frames until the given seconds of game time have passed.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            float end = Time.time + seconds;
            while (Time.time < end - 1e-5f && !QuitRequested) Frame(dt);
        }

        /// <summary>Runs frames until the condition holds, for at most maxSeconds of real time; returns whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 10f, float dt = 1f / 60f)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > maxSeconds || QuitRequested) return false;
                Frame(dt);
            }
            return true;
        }

        private static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                Behaviour b = pendingStart[0];
                pendingStart.RemoveAt(0);
                if (b.destroyed || b.started || !b.isActiveAndEnabled) continue;
                b.started = true;
                if (b is MonoBehaviour mb) Lifecycle.Send(mb, "Start");
            }
        }

        private static void ForEachBehaviour(Action<MonoBehaviour> act)
        {
            foreach (GameObject go in AllSceneObjects())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && !go.destroyed) act(mb);
            }
        }

        private static void Coroutines(MonoBehaviour mb, Coroutine.Phase phase)
        {
            foreach (Coroutine co in mb.coroutines.ToArray())
                if (co.Ready(phase) && !mb.destroyed) co.Step(phase == Coroutine.Phase.FixedUpdate);
        }

        internal static void FlushDestroy()
        {
            while (pendingDestroy.Count > 0)
            {
                Object o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                Object.DestroyImmediate(o);
            }
        }

        // ---- the player's hands ----

        /// <summary>The first active object of that name (or path "A/B") in hierarchy order, else null.</summary>
        public static GameObject Find(string name) => FindAll(name).FirstOrDefault();

        public static IEnumerable<GameObject> FindAll(string name) =>
            AllSceneObjects().Where(go => go.activeInHierarchy && Matches(go, name));

        private static bool Matches(GameObject go, string name)
        {
            if (!name.Contains('/')) return go.name == name;
            string[] parts = name.Split('/');
            Transform t = go.transform;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != parts[i]) return false;
            return true;
        }

        /// <summary>Presses the named object: pointer-down handlers, then its button if interactable. Returns whether anything took it.</summary>
        public static bool Click(string name)
        {
            foreach (GameObject go in FindAll(name).ToList())
            {
                bool taken = false;
                foreach (var handler in go.GetComponents<EventSystems.IPointerDownHandler>())
                    if (handler is not Behaviour b || b.isActiveAndEnabled) { handler.OnPointerDown(new EventSystems.PointerEventData()); taken = true; }
                foreach (var handler in go.GetComponents<EventSystems.IPointerClickHandler>())
                    if (handler is not Behaviour b || b.isActiveAndEnabled) { handler.OnPointerClick(new EventSystems.PointerEventData()); taken = true; }
                if (taken) return true;
            }
            return false;
        }

        /// <summary>Drags the named object from pointer x fromX to toX: begin-drag, drag and end-drag handlers, the pointer moved between. Returns whether anything took it.</summary>
        public static bool Drag(string name, float fromX, float toX)
        {
            foreach (GameObject go in FindAll(name).ToList())
            {
                var handlers = go.GetComponents<EventSystems.IEventSystemHandler>().Where(h => h is not Behaviour b || b.isActiveAndEnabled).ToList();
                if (!handlers.Any(h => h is EventSystems.IBeginDragHandler || h is EventSystems.IDragHandler || h is EventSystems.IEndDragHandler)) continue;
                InputSystem.Vector2Control pointer = InputSystem.Pointer.current.position;
                pointer.value = new Vector2(fromX, pointer.value.y);
                foreach (var h in handlers.OfType<EventSystems.IBeginDragHandler>()) h.OnBeginDrag(new EventSystems.PointerEventData { position = pointer.value });
                pointer.value = new Vector2(toX, pointer.value.y);
                var data = new EventSystems.PointerEventData { position = pointer.value, delta = new Vector2(toX - fromX, 0) };
                foreach (var h in handlers.OfType<EventSystems.IDragHandler>()) h.OnDrag(data);
                foreach (var h in handlers.OfType<EventSystems.IEndDragHandler>()) h.OnEndDrag(data);
                return true;
            }
            return false;
        }

        /// <summary>Types text into the named input field, as if the player finished editing it.</summary>
        public static bool TypeText(string name, string text)
        {
            foreach (GameObject go in FindAll(name))
                foreach (var field in go.GetComponents<IHostTextInput>()) { field.HostType(text); return true; }
            return false;
        }

        /// <summary>Presses a key for the next frame: "escape" (the back key), or a keyboard control name such as "printScreen".</summary>
        public static void PressKey(string key) => keysDown.Add(key);

        internal static bool IsKeyDown(string key) => keysDown.Contains(key);

        /// <summary>The active hierarchy, one line an object, indented by depth, with what its components show.</summary>
        public static string ScreenText()
        {
            var sb = new StringBuilder();
            foreach (GameObject root in roots) Print(root, 0, sb);
            return sb.ToString();
        }

        private static void Print(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.InScene || !go.activeInHierarchy) return;
            var parts = go.components.Where(c => !c.destroyed && (c is not Behaviour b || b.enabled)).Select(c => c.Describe()).Where(d => !string.IsNullOrEmpty(d));
            sb.Append(new string(' ', depth * 2)).Append(go.name);
            foreach (string p in parts) sb.Append("  ").Append(p);
            sb.Append('\n');
            foreach (Transform child in go.transform.children) Print(child.gameObject, depth + 1, sb);
        }

        internal static void Log(string kind, object message)
        {
            string line = kind + ": " + message;
            Logs.Add(line);
            if (EchoLogs) Console.WriteLine(line);
        }

        private sealed class Scope : IDisposable
        {
            private readonly Action onDispose;
            public Scope(Action onDispose) { this.onDispose = onDispose; }
            public void Dispose() => onDispose();
        }
    }

    /// <summary>An input widget the host can type into.</summary>
    public interface IHostTextInput
    {
        void HostType(string text);
    }
}
