// Stand-in for the Unity engine: device APIs. The camera (WebCamTexture) reads its frames from the PNG file named
// by the environment variable WEBCAM_IMAGE (no file: a blank black frame of the requested size); Java objects
// (AndroidJavaObject/AndroidJavaClass) print each call as a [native] line and return defaults.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    public sealed class WebCamTexture : Texture
    {
        private readonly int _requestedWidth, _requestedHeight;
        private Color32[] _frame;
        private string _loadedPath;
        private DateTime _loadedStamp;

        public static WebCamDevice[] devices => new[] { new WebCamDevice { name = "Camera (WEBCAM_IMAGE)", isFrontFacing = false } };

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = deviceName;
            _requestedWidth = requestedWidth;
            _requestedHeight = requestedHeight;
            _width = _height = 16; // Unity reports 16x16 until the first frame arrives
            _frame = new Color32[16 * 16];
        }

        public string deviceName { get; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            LoadFrame();
            Engine.Show("camera", deviceName + " " + _width + "x" + _height + (_loadedPath != null ? " from " + _loadedPath : " (blank: no WEBCAM_IMAGE)"));
        }

        public void Stop() => isPlaying = false;

        /// <summary>The current frame, bottom row first; while playing, a changed image file is read again.</summary>
        public Color32[] GetPixels32()
        {
            if (isPlaying) LoadFrame();
            return (Color32[])_frame.Clone();
        }

        private void LoadFrame()
        {
            string path = Environment.GetEnvironmentVariable("WEBCAM_IMAGE");
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                var stamp = File.GetLastWriteTimeUtc(path);
                if (path == _loadedPath && stamp == _loadedStamp) return;
                var pixels = Png.Decode(File.ReadAllBytes(path), out int w, out int h);
                if (pixels != null)
                {
                    (_frame, _width, _height, _loadedPath, _loadedStamp) = (pixels, w, h, path, stamp);
                    return;
                }
            }
            if (_loadedPath == null && _width == _requestedWidth && _height == _requestedHeight) return;
            _loadedPath = null;
            _width = _requestedWidth;
            _height = _requestedHeight;
            _frame = Enumerable.Repeat(new Color32(0, 0, 0, 255), _width * _height).ToArray();
        }
    }

    public class AndroidJavaObject
    {
        protected readonly string _className;

        public AndroidJavaObject(string className, params object[] args)
        {
            _className = className;
            Engine.Show("native", "new " + className + "(" + Args(args) + ")");
        }

        private protected AndroidJavaObject(string className, bool quiet) { _className = className; }

        public void Call(string methodName, params object[] args) => Engine.Show("native", _className + "." + methodName + "(" + Args(args) + ")");

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Engine.Show("native", _className + "." + methodName + "(" + Args(args) + ")");
            return Default<T>(_className + "." + methodName);
        }

        /// <summary>A Java object result stands for the value returned by that call; other types get their default.</summary>
        private static T Default<T>(string source) =>
            typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(source + "()", true) : default;

        private static string Args(object[] args) =>
            string.Join(", ", (args ?? new object[0]).Select(a => a is AndroidJavaObject j ? j._className : a?.ToString() ?? "null"));
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}
