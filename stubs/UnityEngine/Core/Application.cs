// Stand-in for the Unity engine: Application and Screen (a Linux player with a portrait 1080x1920 screen and a
// notched safe area).
namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

        public static string version { get { return "1.0.0"; } }
        public static string unityVersion { get { return "2018.4.36f1"; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url) { Engine.Show("url", url); }

        // A desktop player has every authorization.
        public static bool HasUserAuthorization(UserAuthorization mode) { return true; }
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        // OnApplicationQuit to every active component, PlayerPrefs saved; the start program then stops.
        public static void Quit()
        {
            if (Engine.QuitRequested) return;
            Engine.ApplicationQuit();
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        // A phone with a notch: 96 px of status bar above the safe area, 48 px of home indicator below it.
        public static Rect safeArea { get { return new Rect(0f, 48f, 1080f, 1776f); } }
    }
}
