// Stand-in for the Unity engine: coroutines and the things they can yield
// (null or any value: next frame; WaitForSeconds: game time; WaitForEndOfFrame; a Coroutine; WWW; AsyncOperation).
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

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>Something a coroutine waits on until it reports done.</summary>
    internal interface IAwaitable
    {
        bool Ready { get; }
    }

    public class AsyncOperation : YieldInstruction, IAwaitable
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress jumps from 0 to 1 in this stub, while Unity reports values in between as the
        /// operation loads.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public int priority { get; set; }
        bool IAwaitable.Ready { get { return isDone; } }
    }

    public sealed class Coroutine : YieldInstruction, IAwaitable
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingOn;
        float resumeAt;
        internal int lastStep = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        bool IAwaitable.Ready { get { return done; } }

        internal bool WaitsForEndOfFrame { get { return waitingOn is WaitForEndOfFrame; } }

        internal bool CanResume
        {
            get
            {
                if (done || lastStep == Time.frameCount) return false;
                if (waitingOn is WaitForSeconds) return Time.time >= resumeAt;
                if (waitingOn is WaitForEndOfFrame) return false;
                var awaitable = waitingOn as IAwaitable;
                if (awaitable != null) return awaitable.Ready;
                // WaitForFixedUpdate falls through to here, so this stub resumes it on the next
                // frame like a yielded null, while Unity resumes it after the next FixedUpdate.
                return true;
            }
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        /// <summary>Runs the routine to its next yield.</summary>
        internal void Step()
        {
            lastStep = Time.frameCount;
            waitingOn = null;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                var nested = current as IEnumerator;
                if (nested != null)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = current;
                var wait = current as WaitForSeconds;
                if (wait != null) resumeAt = Time.time + wait.seconds;
                return;
            }
        }
    }
}
