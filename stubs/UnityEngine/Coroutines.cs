// The engine stand-in: coroutines and what they yield. A coroutine runs to its first yield at
// once, then resumes each frame after Update: null waits a frame, WaitForSeconds a time,
// WaitForEndOfFrame the frame's end, a CustomYieldInstruction until keepWaiting is false.
// Deactivating or destroying the object stops them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// This WaitForSeconds derives from no base class, while Unity's derives from YieldInstruction.
    /// </summary>
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    /// <summary>
    /// This class only declares keepWaiting and implements nothing, while Unity's
    /// CustomYieldInstruction implements IEnumerator, with MoveNext returning keepWaiting.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class Coroutine
    {
        internal enum Wait
        {
            Frame,
            Seconds,
            EndOfFrame,
            Custom
        }

        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal Wait wait;
        internal int yieldFrame;
        internal double resumeAt;
        internal CustomYieldInstruction waitingOn;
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
            if (!owner.IsAlive || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            running.Add(co);
            Run(co);
            return co;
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
            foreach (Coroutine co in running.Where(c => c.owner.owner.transformValue.IsChildOf(go.transformValue)))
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
                default:
                    return frame > co.yieldFrame && !co.waitingOn.keepWaiting;
            }
        }

        // Steps the routine to its next wait.
        static void Run(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                co.done = true;
                return;
            }
            if (!more)
            {
                co.done = true;
            }
            if (co.done)
            {
                return;
            }
            co.yieldFrame = EngineHost.frameCount;
            switch (co.routine.Current)
            {
                case WaitForSeconds seconds:
                    co.wait = Coroutine.Wait.Seconds;
                    co.resumeAt = EngineHost.time + seconds.seconds;
                    break;
                case WaitForEndOfFrame _:
                    // This frame's end if it has not come yet, else the next frame's.
                    co.wait = Coroutine.Wait.EndOfFrame;
                    if (!EngineHost.stepping || EngineHost.inEndOfFrame)
                    {
                        co.yieldFrame++;
                    }
                    break;
                case CustomYieldInstruction custom:
                    co.wait = Coroutine.Wait.Custom;
                    co.waitingOn = custom;
                    break;
                // Any other yielded value waits one frame here, including a Coroutine from
                // StartCoroutine, while Unity waits until that coroutine has finished.
                default:
                    co.wait = Coroutine.Wait.Frame;
                    break;
            }
        }
    }
}
