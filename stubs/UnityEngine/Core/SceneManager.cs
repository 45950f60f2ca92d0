// Stand-in for the Unity engine: UnityEngine.SceneManagement. Scenes are registered by the start program with
// Engine.RegisterScene; a load happens at the start of the next frame, as in Unity.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) { this.name = name ?? ""; }
        public string name { get; }
    }

    public static class SceneManager
    {
        static string _active, _pending;
        static AsyncOperation _pendingOp;

        public static Scene GetActiveScene() { return new Scene(_active); }

        public static void LoadScene(string sceneName) { Queue(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            if (Queue(sceneName)) _pendingOp = op;
            return op;
        }

        static bool Queue(string sceneName)
        {
            if (!Engine.HasScene(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return false;
            }
            _pending = sceneName;
            _pendingOp = null;
            return true;
        }

        // Called by the frame loop: the old scene's objects go (not DontDestroyOnLoad ones), the new one is built.
        internal static void ProcessPending()
        {
            if (_pending == null) return;
            var op = _pendingOp;
            _active = _pending;
            _pending = null; _pendingOp = null;
            foreach (var go in Engine.Roots()) if (!go._dontDestroyOnLoad) Lifecycle.Destroy(go);
            Engine.Show("scene", _active);
            Engine.BuildScene(_active);
            op?.Complete();
        }

        internal static void Reset() { _active = _pending = null; _pendingOp = null; }
    }
}
