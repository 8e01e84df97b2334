// The engine stand-in: coroutines and what they yield. A coroutine runs to its first yield at
// once, then resumes each frame after Update: null waits a frame, WaitForSeconds a time,
// WaitForEndOfFrame the frame's end, a CustomYieldInstruction until keepWaiting is false, a
// Coroutine until it ends; a nested IEnumerator runs in place. Deactivating or destroying the
// object stops them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction
    {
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

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            Frame,
            Seconds,
            EndOfFrame,
            Custom,
            Routine
        }

        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Wait wait;
        internal int yieldFrame;
        internal double resumeAt;
        internal object waitingOn;
        internal bool done;

        internal Coroutine()
        {
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("StartCoroutine: routine is null");
            }
            if (!owner.IsAlive || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            running.Add(co);
            Run(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            if (co != null)
            {
                co.done = true;
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in running.Where(c => !c.done && ReferenceEquals(c.owner, owner) && c.stack.Last() == routine))
            {
                co.done = true;
            }
        }

        internal static void StopOwnedBy(Component owner)
        {
            foreach (Coroutine co in running.Where(c => ReferenceEquals(c.owner, owner)))
            {
                co.done = true;
            }
        }

        // Stops the coroutines of every script at or below the object.
        internal static void StopUnder(GameObject go)
        {
            foreach (Coroutine co in running.Where(c => c.owner.owner != null && c.owner.owner.transformValue.IsChildOf(go.transformValue)))
            {
                co.done = true;
            }
        }

        // Resumes the coroutines whose wait is over (those waiting for the end of the frame when
        // endOfFrame is set), each at most once.
        internal static void Resume(bool endOfFrame)
        {
            int frame = EngineHost.frameCount;
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (!co.owner.IsAlive || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if ((co.wait == Coroutine.Wait.EndOfFrame) != endOfFrame)
                {
                    continue;
                }
                bool ready;
                try
                {
                    ready = Ready(co, frame);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    continue;
                }
                if (ready)
                {
                    Run(co);
                }
            }
            running.RemoveAll(c => c.done);
        }

        static bool Ready(Coroutine co, int frame)
        {
            switch (co.wait)
            {
                case Coroutine.Wait.EndOfFrame:
                    return frame >= co.yieldFrame;
                case Coroutine.Wait.Frame:
                    return frame > co.yieldFrame;
                case Coroutine.Wait.Seconds:
                    return frame > co.yieldFrame && EngineHost.time + 1e-9 >= co.resumeAt;
                case Coroutine.Wait.Custom:
                    return frame > co.yieldFrame && !((CustomYieldInstruction)co.waitingOn).keepWaiting;
                default:
                    return frame > co.yieldFrame && ((Coroutine)co.waitingOn).done;
            }
        }

        // Steps the routine (and the routines it nests) to its next wait.
        static void Run(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                    }
                    continue;
                }
                object yielded = top.Current;
                co.yieldFrame = EngineHost.frameCount;
                co.waitingOn = yielded;
                switch (yielded)
                {
                    case WaitForSeconds seconds:
                        co.wait = Coroutine.Wait.Seconds;
                        co.resumeAt = EngineHost.time + seconds.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        // This frame's end if it has not come yet, else the next frame's.
                        co.wait = Coroutine.Wait.EndOfFrame;
                        if (!EngineHost.stepping || EngineHost.inEndOfFrame)
                        {
                            co.yieldFrame++;
                        }
                        return;
                    case CustomYieldInstruction _:
                        co.wait = Coroutine.Wait.Custom;
                        return;
                    case Coroutine _:
                        co.wait = Coroutine.Wait.Routine;
                        return;
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    default:
                        co.wait = Coroutine.Wait.Frame;
                        return;
                }
            }
        }
    }
}
