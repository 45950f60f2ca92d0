// Stand-in for the Unity engine: the engine itself (stand-in only): the world of objects, the frame loop with
// simulated time, main-thread posts, scenes and prefabs registered by the start program, and the console screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly object _outLock = new object();
        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<(Object obj, float due)> _destroys = new List<(Object, float)>();
        static readonly ConcurrentQueue<Action> _posts = new ConcurrentQueue<Action>();
        static readonly SemaphoreSlim _posted = new SemaphoreSlim(0);
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> _prefabMakers = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        static int _work, _assetDepth;
        static bool _inFrame;

        /// <summary>Where the console screen prints.</summary>
        public static TextWriter Out { get; set; } = Console.Out;
        /// <summary>Prints one console-screen line "[what] text" (thread-safe).</summary>
        public static void Show(string what, string text)
        {
            lock (_outLock) Out.WriteLine("[" + what + "] " + text);
        }

        /// <summary>True while a scene or prefab builder runs: Awake/OnEnable wait until the builder returns (as
        /// in a Unity scene load), and AddComponent fills empty serialized references with blank placeholders.</summary>
        public static bool Building { get; private set; }
        internal static bool MakingAsset { get { return _assetDepth > 0; } }
        /// <summary>Set by Application.Quit; the start program stops its loop.</summary>
        public static bool QuitRequested { get; internal set; }

        internal static IEnumerable<GameObject> Objects { get { return _objects; } }
        internal static void Track(GameObject go) { if (!go._asset) _objects.Add(go); }
        internal static void Untrack(GameObject go) { _objects.Remove(go); }
        internal static GameObject[] Roots() { return _objects.Where(g => g.transform.parent == null).ToArray(); }

        // ---- scenes and prefabs ----
        public static void RegisterScene(string name, Action build) { _scenes[name] = build; }
        public static void RegisterPrefab(string path, Func<GameObject> make) { _prefabMakers[path] = make; _prefabs.Remove(path); }
        internal static bool HasScene(string name) { return _scenes.ContainsKey(name); }

        internal static void BuildScene(string name)
        {
            RunBuilder(() => _scenes[name]());
            foreach (var go in Roots()) if (!go._destroyed) Lifecycle.Activate(go);
        }

        // The template of a registered prefab (made once; never awake, not part of any scene).
        internal static GameObject Prefab(string path)
        {
            if (_prefabs.TryGetValue(path, out var p) && p != null) return p;
            if (!_prefabMakers.TryGetValue(path, out var make)) return null;
            _assetDepth++;
            try { RunBuilder(() => p = make()); }
            finally { _assetDepth--; }
            if (p != null) _prefabs[path] = p;
            return p;
        }
        // A blank template made while building (placeholders for *Prefab fields).
        internal static GameObject MakeAsset(string name, Type component)
        {
            _assetDepth++;
            try { return component == null ? new GameObject(name) : new GameObject(name, component); }
            finally { _assetDepth--; }
        }

        static void RunBuilder(Action build)
        {
            var was = Building;
            Building = true;
            try { build(); }
            finally { Building = was; }
        }

        // ---- the frame loop ----
        public static float FrameTime { get { return Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 30f; } }

        /// <summary>One frame: scene load, Start, Update, coroutines, LateUpdate, posts, end of frame, destroys.</summary>
        public static void Frame()
        {
            if (_inFrame || Paused) return;
            _inFrame = true;
            try
            {
                Time.Advance(FrameTime);
                SceneManagement.SceneManager.ProcessPending();
                Lifecycle.RunStarts();
                Lifecycle.Send("Update");
                Coroutines.Step(false);
                Lifecycle.Send("LateUpdate");
                Lifecycle.Send("OnRenderObject");
                RunPosts();
                Coroutines.Step(true);
                RunDestroys();
            }
            finally { _inFrame = false; }
        }

        /// <summary>Runs frames for that many simulated seconds; while paused the time passes with no frame run.</summary>
        public static void RunFor(float seconds)
        {
            if (Paused) return;
            var end = Time.unscaledTime + seconds - FrameTime / 2f;
            while (Time.unscaledTime < end && !QuitRequested) { WaitForWork(); Frame(); }
        }

        /// <summary>Runs frames until cond is true (checked before each frame) or maxSeconds of simulated time pass.
        /// While work such as an HTTP request is pending, each frame also waits (up to 50 ms of real time) for it.</summary>
        public static bool RunUntil(Func<bool> cond, float maxSeconds)
        {
            var end = Time.unscaledTime + maxSeconds;
            while (true)
            {
                if (cond()) return true;
                if (Time.unscaledTime >= end || QuitRequested || Paused) return false;
                WaitForWork();
                Frame();
            }
        }

        static void WaitForWork()
        {
            if (Volatile.Read(ref _work) > 0 && _posts.IsEmpty) _posted.Wait(50);
        }

        /// <summary>Pending background work (network): begin/end around it so that RunFor/RunUntil wait for it.</summary>
        public static void BeginWork() { Interlocked.Increment(ref _work); }
        public static void EndWork() { Interlocked.Decrement(ref _work); _posted.Release(); }
        public static bool Busy { get { return Volatile.Read(ref _work) > 0; } }

        /// <summary>Runs a on the main thread in the next frame (thread-safe).</summary>
        public static void Post(Action a)
        {
            _posts.Enqueue(a);
            _posted.Release();
        }

        static void RunPosts()
        {
            var n = _posts.Count;
            while (n-- > 0 && _posts.TryDequeue(out var a))
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            while (_posted.CurrentCount > 0 && _posted.Wait(0)) { }
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float t) { _destroys.Add((obj, Time.time + t)); }

        static void RunDestroys()
        {
            while (true)
            {
                var due = _destroys.Where(d => d.due <= Time.time).ToList();
                if (due.Count == 0) return;
                _destroys.RemoveAll(d => d.due <= Time.time);
                foreach (var d in due) if (d.obj) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go) Lifecycle.Destroy(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c) Lifecycle.Destroy(c);
            else obj._destroyed = true;
        }

        // ---- application events and reset ----
        /// <summary>True while the app is in the background: no frames run (no Update, coroutines or timers).</summary>
        public static bool Paused { get; private set; }

        /// <summary>Sends OnApplicationPause(paused) to every active component (the app going to the background or
        /// coming back); frames stop while paused.</summary>
        public static void ApplicationPause(bool paused)
        {
            if (!paused) Paused = false;
            Lifecycle.Broadcast("OnApplicationPause", paused, true);
            Paused = paused;
        }
        internal static void ApplicationQuit() { Lifecycle.Broadcast("OnApplicationQuit", null, false); }

        /// <summary>A clean world for tests: every object destroyed, time at zero, PlayerPrefs reloaded from their file.</summary>
        /// <summary>Raised by Reset, so that other stand-ins (native dialogs) clear their state too.</summary>
        public static event Action Resetting;

        public static void Reset()
        {
            Resetting?.Invoke();
            foreach (var go in Roots()) Lifecycle.Destroy(go);
            _objects.Clear();
            _destroys.Clear();
            Coroutines.Clear();
            while (_posts.TryDequeue(out _)) { }
            SceneManagement.SceneManager.Reset();
            Time.Reset();
            Application.targetFrameRate = -1;
            QuitRequested = false;
            Paused = false;
            PlayerPrefs.Reload();
            Input.Reset();
        }
    }
}
