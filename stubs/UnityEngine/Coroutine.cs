// Stand-in for the engine's Coroutine: a routine run by its MonoBehaviour, resumed by EngineLoop after Update.
using System;
using System.Collections;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly IEnumerator routine;
        internal readonly MonoBehaviour owner;
        internal bool done;
        // What it waits for: a nested coroutine, a time (scaled), and never twice in one frame.
        internal Coroutine waitingFor, waiter;
        internal float resumeTime;
        internal int steppedFrame;

        internal Coroutine(IEnumerator routine, MonoBehaviour owner)
        {
            this.routine = routine;
            this.owner = owner;
        }

        internal bool Ready
        {
            get { return !done && waitingFor == null && steppedFrame != Time.frameCount && Time.time >= resumeTime; }
        }

        internal void Advance()
        {
            steppedFrame = Time.frameCount;
            waitingFor = null;
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (done)
                return;
            if (!more)
            {
                done = true;
                EngineLoop.coroutines.Remove(this);
                // The coroutine that yielded this one goes on at once.
                if (waiter != null && !waiter.done)
                    waiter.Advance();
                return;
            }
            var current = routine.Current;
            if (current is WaitForSeconds wait)
                resumeTime = Time.time + wait.seconds;
            else if (current is IEnumerator nested)
                current = owner.StartCoroutine(nested);
            if (current is Coroutine inner && !inner.done)
            {
                waitingFor = inner;
                inner.waiter = this;
            }
        }
    }
}
