// Stand-in for TouchScript (the touch gesture library): the Gesture components the app reads (TapGesture,
// FlickGesture, TransformGesture) with their events, and ConsoleGestures, through which the start's console
// performs a tap, a flick or a one-finger drag (over a few frames) on the active gestures.
using System;
using System.Collections;
using UnityEngine;

namespace TouchScript.Gestures
{
    public class GestureStateChangeEventArgs : EventArgs
    {
        public Gesture.GestureState State { get; private set; }
        public Gesture.GestureState PreviousState { get; private set; }

        public GestureStateChangeEventArgs(Gesture.GestureState state, Gesture.GestureState previousState)
        {
            State = state;
            PreviousState = previousState;
        }
    }

    public abstract class Gesture : MonoBehaviour
    {
        public enum GestureState { Idle, Possible, Began, Changed, Ended, Cancelled, Failed, Recognized = Ended }

        public event EventHandler<GestureStateChangeEventArgs> StateChanged;

        public GestureState State { get; private set; }
        public Vector2 ScreenPosition { get; internal set; }

        internal void SetState(GestureState state)
        {
            var previous = State;
            State = state;
            StateChanged?.Invoke(this, new GestureStateChangeEventArgs(state, previous));
        }

        // A one-step gesture at a screen point: possible, recognized (raising its event), then idle again.
        internal void Recognize(Vector2 position, Action raise)
        {
            ScreenPosition = position;
            SetState(GestureState.Possible);
            SetState(GestureState.Recognized);
            raise();
            SetState(GestureState.Idle);
        }
    }

    public class TapGesture : Gesture
    {
        public event EventHandler<EventArgs> Tapped;

        internal void Tap(Vector2 position) { Recognize(position, () => Tapped?.Invoke(this, EventArgs.Empty)); }
    }

    public class FlickGesture : Gesture
    {
        public event EventHandler<EventArgs> Flicked;

        internal void Flick(Vector2 position) { Recognize(position, () => Flicked?.Invoke(this, EventArgs.Empty)); }
    }
}

namespace TouchScript.Gestures.TransformGestures
{
    public class TransformGesture : Gesture
    {
        // The movement of this step, in world units.
        public Vector3 DeltaPosition { get; private set; }

        // One drag: the finger goes down (began), moves over a few frames (changed, one step a frame) and lets go
        // (ended). DeltaPosition is the movement of each step in world units; ScreenPosition follows the finger.
        internal IEnumerator Drag(Vector2 position, Vector2 pixels, Vector3 delta)
        {
            const int steps = 5;
            ScreenPosition = position;
            DeltaPosition = Vector3.zero;
            SetState(GestureState.Began);
            for (int i = 1; i <= steps; i++)
            {
                yield return null;
                ScreenPosition = position + pixels * ((float)i / steps);
                DeltaPosition = delta / steps;
                SetState(GestureState.Changed);
            }
            yield return null;
            DeltaPosition = Vector3.zero;
            SetState(GestureState.Ended);
            SetState(GestureState.Idle);
        }
    }
}

namespace TouchScript
{
    using TouchScript.Gestures;
    using TouchScript.Gestures.TransformGestures;

    // Stand-in only: what a finger does on the screen. Each goes to the first active and enabled gesture of
    // its kind, and returns false when there is none.
    public static class ConsoleGestures
    {
        public static bool Tap(float x, float y)
        {
            var g = First<TapGesture>();
            if (g != null) g.Tap(new Vector2(x, y));
            return g != null;
        }

        public static bool Flick(float x, float y)
        {
            var g = First<FlickGesture>();
            if (g != null) g.Flick(new Vector2(x, y));
            return g != null;
        }

        public static bool Drag(float dx, float dy)
        {
            // From the screen centre; the finger moves as far on the screen as the world moves at the actors' plane
            // (z 0) seen from the main camera.
            var g = First<TransformGesture>();
            var camera = Camera.main;
            float halfHeight = camera != null ? Mathf.Abs(camera.transform.position.z) * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad) : 1f;
            float pixelsPerUnit = Screen.height / 2f / halfHeight;
            if (g != null) g.StartCoroutine(g.Drag(new Vector2(Screen.width / 2f, Screen.height / 2f), new Vector2(dx, dy) * pixelsPerUnit, new Vector3(dx, dy, 0f)));
            return g != null;
        }

        static T First<T>() where T : Gesture
        {
            foreach (var g in UnityEngine.Object.FindObjectsOfType<T>())
                if (g.enabled) return g;
            return null;
        }
    }
}
