// Stand-in for UnityEngine's coroutine scheduler and yield instructions (YieldInstruction, Coroutine,
// WaitForSeconds, WaitForSecondsRealtime, WaitForEndOfFrame, WaitUntil, WaitWhile, CustomYieldInstruction,
// AsyncOperation) and MonoBehaviour.Invoke (Unity engine; not rebuilt).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal bool done;
        internal object wait;
        internal int resumeFrame;
        internal double resumeTime;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float seconds;
        double until = -1;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0)
                {
                    until = Engine.UnscaledTimeNow + seconds;
                }
                // Unlike Unity, which resets the deadline once the wait ends so the same instance
                // waits again when yielded again, this stub keeps the old deadline, so a reused
                // instance ends at once.
                return Engine.UnscaledTimeNow < until - 1e-6;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<AsyncOperation, bool> tick;
        float progressValue;
        bool activation = true;

        public bool isDone { get; internal set; }

        public float progress
        {
            get { return isDone ? 1f : progressValue; }
            internal set { progressValue = value; }
        }

        public bool allowSceneActivation
        {
            get { return activation; }
            set { activation = value; }
        }
    }

    static class Scheduler
    {
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        static readonly List<(MonoBehaviour owner, string method, double at, float repeat)> invokes = new List<(MonoBehaviour, string, double, float)>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            routines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.wait = null;
            while (!c.done)
            {
                if (c.stack.Count == 0)
                {
                    Finish(c);
                    return;
                }
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                if (y is Coroutine other && other.done)
                {
                    continue;
                }
                c.wait = y;
                c.resumeFrame = Engine.FrameCount + (y is WaitForEndOfFrame && !Engine.InEndOfFrame && Engine.InFrame ? 0 : 1);
                if (y is WaitForSeconds w)
                {
                    c.resumeTime = Engine.TimeNow + w.seconds;
                }
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            c.stack.Clear();
            routines.Remove(c);
            if (Engine.InFrame && !Engine.InEndOfFrame)
            {
                foreach (Coroutine waiter in routines.ToArray())
                {
                    if (waiter.wait == c && !waiter.done && !waiter.owner.destroyed && waiter.owner.gameObject.activeInHierarchy)
                    {
                        Step(waiter);
                    }
                }
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            switch (c.wait)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame && Engine.FrameCount >= c.resumeFrame;
                case WaitForSeconds _:
                    return !endOfFrame && Engine.FrameCount >= c.resumeFrame && Engine.TimeNow >= c.resumeTime - 1e-6;
                case Coroutine other:
                    return !endOfFrame && other.done;
                case AsyncOperation op:
                    return !endOfFrame && op.isDone;
                default:
                    return !endOfFrame && Engine.FrameCount >= c.resumeFrame;
            }
        }

        internal static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    Finish(c);
                }
                else if (Ready(c, endOfFrame))
                {
                    Step(c);
                }
            }
            if (!endOfFrame)
            {
                RunInvokes();
            }
        }

        internal static void Stop(Coroutine c)
        {
            if (c != null && !c.done)
            {
                Finish(c);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.owner == (object)owner)
                {
                    Finish(c);
                }
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add((owner, method, Engine.TimeNow + time, repeat));
        }

        static void RunInvokes()
        {
            for (int i = 0; i < invokes.Count; i++)
            {
                var (owner, method, at, repeat) = invokes[i];
                if (owner.destroyed)
                {
                    invokes.RemoveAt(i--);
                    continue;
                }
                if (Engine.TimeNow < at - 1e-6)
                {
                    continue;
                }
                if (repeat < 0f)
                {
                    invokes.RemoveAt(i--);
                }
                else
                {
                    invokes[i] = (owner, method, at + Math.Max(repeat, 1e-4f), repeat);
                }
                if (owner.gameObject.activeInHierarchy)
                {
                    Messages.Call(owner, method);
                }
            }
        }

        internal static AsyncOperation Operation(Func<AsyncOperation, bool> tick)
        {
            var op = new AsyncOperation { tick = tick };
            operations.Add(op);
            return op;
        }

        internal static void TickOperations()
        {
            foreach (AsyncOperation op in operations.ToArray())
            {
                if (op.tick(op))
                {
                    op.isDone = true;
                    operations.Remove(op);
                }
            }
        }

        internal static void Clear()
        {
            routines.Clear();
            operations.Clear();
            invokes.Clear();
        }
    }
}
