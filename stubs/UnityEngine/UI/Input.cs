// Stand-in for the Unity engine: Input (touches and the mouse) and the on-screen TouchScreenKeyboard.
// The start's console feeds them through the stand-in-only members Input.Press, Input.SetTouches,
// TouchScreenKeyboard.Type and TouchScreenKeyboard.Finish.
namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static Touch[] _touches = new Touch[0];
        static int _touchFrame = -1, _downFrame = -1;
        static Vector3 _mousePosition;

        // Input given between frames belongs to the next frame and to no later one.
        static int NextFrame { get { return Time.frameCount + 1; } }

        public static bool multiTouchEnabled { get; set; } = true;
        public static Touch[] touches { get { return Time.frameCount == _touchFrame ? (Touch[])_touches.Clone() : new Touch[0]; } }
        public static int touchCount { get { return Time.frameCount == _touchFrame ? _touches.Length : 0; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static Vector3 mousePosition { get { return _mousePosition; } }
        public static bool GetMouseButtonDown(int button) { return button == 0 && Time.frameCount == _downFrame; }

        // For Engine.Reset: frame numbers start again, so input given in the old world must not reach the new one.
        internal static void Reset()
        {
            _touches = new Touch[0];
            _touchFrame = _downFrame = -1;
            _mousePosition = Vector3.zero;
        }

        // Stand-in only: a press of the primary button (a tap) at a screen position, seen in the next frame.
        public static void Press(Vector2 position)
        {
            _mousePosition = position;
            _downFrame = NextFrame;
        }

        // Stand-in only: the touches that are on the screen during the next frame.
        public static void SetTouches(params Touch[] touches)
        {
            _touches = touches ?? new Touch[0];
            _touchFrame = NextFrame;
        }
    }

    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

    // The device's on-screen keyboard: one at a time; it stays Visible until the user finishes it.
    public class TouchScreenKeyboard
    {
        public enum Status { Visible, Done, Canceled, LostFocus }

        static TouchScreenKeyboard _open;
        string _text;
        Status _status = Status.Visible;

        TouchScreenKeyboard(string text) { _text = text ?? ""; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default,
            bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
        {
            if (_open != null) _open._status = Status.LostFocus;
            _open = new TouchScreenKeyboard(text);
            Engine.Show("keyboard", "open" + (_open._text.Length > 0 ? ": " + _open._text : ""));
            return _open;
        }

        public static bool visible { get { return _open != null; } }
        public static bool isSupported { get { return true; } }

        public string text { get { return _text; } set { _text = value ?? ""; } }
        public Status status { get { return _status; } }
        public bool done { get { return _status == Status.Done; } }
        public bool wasCanceled { get { return _status == Status.Canceled; } }
        public bool active
        {
            get { return _open == this; }
            set
            {
                if (value && _open != this) { _open = this; _status = Status.Visible; }
                else if (!value && _open == this) { _open = null; if (_status == Status.Visible) _status = Status.LostFocus; }
            }
        }

        // Stand-in only: the user types on the open keyboard (replacing its text); false when none is open.
        public static bool Type(string text)
        {
            if (_open == null) return false;
            _open.text = text;
            return true;
        }

        // Stand-in only: the user presses the done (ok) or cancel key; the keyboard hides. False when none is open.
        public static bool Finish(bool ok)
        {
            if (_open == null) return false;
            _open._status = ok ? Status.Done : Status.Canceled;
            _open = null;
            Engine.Show("keyboard", ok ? "done" : "canceled");
            return true;
        }
    }
}
