// Stand-in for Unity's coroutines and yield instructions, stepped by the host's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// The host resumes this once per frame, before Update; Unity resumes it after each fixed step,
    /// which can run zero or several times in a frame.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Frame, EndOfFrame, FixedUpdate }

        private readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        private readonly string startedName;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingOn;
        private float resumeAt;
        private int yieldFrame = -1;
        internal Phase phase = Phase.Frame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string startedName)
        {
            this.owner = owner;
            this.routine = routine;
            this.startedName = startedName;
            stack.Push(routine);
            owner.coroutines.Add(this);
        }

        internal string MethodName
        {
            get
            {
                if (startedName != null) return startedName;
                string n = routine.GetType().Name;
                int end = n.IndexOf('>');
                return n.StartsWith("<") && end > 0 ? n.Substring(1, end - 1) : n;
            }
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        /// <summary>True when the coroutine waits on nothing that still holds it in this phase.</summary>
        internal bool Ready(Phase now)
        {
            if (done || phase != now) return false;
            if (now == Phase.Frame && yieldFrame == EngineHost.FrameCount) return false; // a yield made after this frame's FixedUpdate waits for the next frame
            switch (waitingOn)
            {
                case WaitForSeconds _: return Time.time >= resumeAt;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                default: return true;
            }
        }

        internal void Step(bool fromFixedUpdate = false)
        {
            while (!done)
            {
                if (stack.Count == 0) { Stop(); return; }
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch
                {
                    Stop();
                    // Unity logs an exception thrown inside a coroutine and ends that coroutine;
                    // here the coroutine ends and the exception reaches whoever stepped it.
                    throw;
                }
                if (done) return;
                if (!more) { stack.Pop(); waitingOn = null; phase = Phase.Frame; continue; }
                object y = top.Current;
                waitingOn = y;
                phase = y is WaitForEndOfFrame ? Phase.EndOfFrame : y is WaitForFixedUpdate ? Phase.FixedUpdate : Phase.Frame;
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                if (y is IEnumerator nested && y is not CustomYieldInstruction) { stack.Push(nested); waitingOn = null; continue; }
                yieldFrame = fromFixedUpdate ? -1 : EngineHost.FrameCount;
                return;
            }
        }
    }
}
