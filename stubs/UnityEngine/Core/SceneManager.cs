// Stand-in for the Unity engine: UnityEngine.SceneManagement (scenes are registered by the start program with
// Engine.RegisterScene; a load happens at the start of the next frame, as in Unity).
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly string _name;
        internal Scene(string name) { _name = name; }
        public string name { get { return _name ?? ""; } }
        public bool isLoaded { get { return _name != null && _name == SceneManager.GetActiveScene()._name; } }
        public bool IsValid() { return _name != null; }
        public int buildIndex { get { return -1; } }
        public GameObject[] GetRootGameObjects()
        {
            return isLoaded ? Engine.Objects.Where(g => g.transform.parent == null && !g._dontDestroyOnLoad).ToArray() : new GameObject[0];
        }
        public static bool operator ==(Scene a, Scene b) { return a._name == b._name; }
        public static bool operator !=(Scene a, Scene b) { return a._name != b._name; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return name.GetHashCode(); }
    }

    public static class SceneManager
    {
        static string _active;
        static string _pendingName;
        static LoadSceneMode _pendingMode;
        static AsyncOperation _pendingOp;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static int sceneCount { get { return _active == null ? 0 : 1; } }

        public static Scene GetActiveScene() { return new Scene(_active); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            if (Queue(sceneName, mode)) _pendingOp = op;
            return op;
        }

        static bool Queue(string sceneName, LoadSceneMode mode)
        {
            if (!Engine.HasScene(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return false;
            }
            _pendingName = sceneName;
            _pendingMode = mode;
            _pendingOp = null;
            return true;
        }

        // Called by the frame loop: the old scene's objects go (not DontDestroyOnLoad ones), the new one is built.
        internal static void ProcessPending()
        {
            if (_pendingName == null || (_pendingOp != null && !_pendingOp.allowSceneActivation)) return;
            string name = _pendingName;
            var mode = _pendingMode;
            var op = _pendingOp;
            _pendingName = null; _pendingOp = null;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in Engine.Objects.Where(g => g.transform.parent == null && !g._dontDestroyOnLoad).ToArray())
                    Lifecycle.Destroy(go);
                if (_active != null) sceneUnloaded?.Invoke(new Scene(_active));
                _active = name;
                Time._levelLoadTime = Time.time;
            }
            Engine.Show("scene", name);
            Engine.BuildScene(name);
            op?.Complete();
            sceneLoaded?.Invoke(new Scene(name), mode);
        }

        internal static void Reset() { _active = null; _pendingName = null; _pendingOp = null; }
    }
}
