// Stand-in for the Unity engine: coroutines and the yield instructions they wait on, run by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// No physics step runs here: a yielded WaitForFixedUpdate falls through to the next-frame case
    /// in Advance, as null does, whereas Unity resumes it after the next FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    // Unity's old download class: only named by UniRx's list of yield instruction types; nothing creates one.
    [Obsolete("Use UnityWebRequest")]
    public sealed class WWW { WWW() { } }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return _predicate(); } }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return !_predicate(); } }
    }

    // An operation that finishes later (scene loads, web requests); Complete() is called on the main thread.
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        /// <summary>
        /// Progress is only 0 or 1 here; Unity reports values in between while an operation runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        protected internal void Complete() { isDone = true; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal bool Done, EndOfFrame;
        internal float ResumeAt;
        internal int Frame;
        internal Coroutine WaitFor;
        internal AsyncOperation Operation;
        internal readonly List<Coroutine> Waiters = new List<Coroutine>();
        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> _running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { Owner = owner };
            c.Stack.Push(routine);
            _running.Add(c);
            Advance(c);
            return c;
        }

        // Runs the coroutine up to its next wait.
        static void Advance(Coroutine c)
        {
            c.Frame = Time.frameCount;
            c.EndOfFrame = false; c.ResumeAt = 0f; c.WaitFor = null; c.Operation = null;
            while (!c.Done)
            {
                var top = c.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.Done) return;
                if (!moved)
                {
                    c.Stack.Pop();
                    if (c.Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { c.Stack.Push(nested); continue; }
                if (y is Coroutine other) { if (other.Done) continue; c.WaitFor = other; other.Waiters.Add(c); return; }
                if (y is WaitForSeconds w) { c.ResumeAt = Time.time + w.m_Seconds; return; }
                if (y is WaitForEndOfFrame) { c.EndOfFrame = true; return; }
                if (y is AsyncOperation op) { if (op.isDone) continue; c.Operation = op; return; }
                return; // null and anything else: the next frame
            }
        }

        static void Finish(Coroutine c)
        {
            c.Done = true;
            _running.Remove(c);
            foreach (var w in c.Waiters.ToArray())
                if (!w.Done && w.WaitFor == c) Advance(w);
            c.Waiters.Clear();
        }

        // One coroutine of the owner, or all of them (null).
        internal static void Stop(MonoBehaviour owner, Coroutine which)
        {
            foreach (var c in _running.Where(r => r.Owner == (object)owner && (which == null || r == which)).ToArray())
            {
                c.Done = true;
                _running.Remove(c);
            }
        }

        // endOfFrame: the WaitForEndOfFrame ones; otherwise those whose wait is over (not those that waited this frame).
        internal static void Step(bool endOfFrame)
        {
            foreach (var c in _running.ToArray())
            {
                if (c.Done) continue;
                if (c.Owner._destroyed || !c.Owner.gameObject.activeInHierarchy) { c.Done = true; _running.Remove(c); continue; }
                bool ready = endOfFrame
                    ? c.EndOfFrame
                    : !c.EndOfFrame && c.WaitFor == null && c.Frame != Time.frameCount && Time.time >= c.ResumeAt
                      && (c.Operation == null || c.Operation.isDone);
                if (ready) Advance(c);
            }
        }

        internal static void Clear() { _running.Clear(); }
    }
}
