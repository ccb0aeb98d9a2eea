// Part of the engine stand-in (no engine type): runs coroutines. The first step runs inside StartCoroutine; later
// steps run in the frame phases EngineHost calls. Yields: null and other values (one frame), WaitForSeconds,
// WaitForFixedUpdate, WaitForEndOfFrame, CustomYieldInstruction (WWW and the game's own), a Coroutine (until it
// ends), an IEnumerator (run nested), an AsyncOperation (until done). An exception is logged and ends the coroutine;
// a coroutine ends with its script or when its object becomes inactive.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class CoroutineScheduler
    {
        internal static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner, m_Routine = routine };
            c.m_Stack.Push(routine);
            s_Running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            c.m_Stack.Clear();
            s_Running.Remove(c);
        }

        static void Finish(Coroutine c)
        {
            Stop(c);
            foreach (Coroutine waiter in s_Running.ToArray())
                if (!waiter.m_Done && waiter.m_Wait == c && Alive(waiter)) Step(waiter);
        }

        static bool Alive(Coroutine c)
        {
            MonoBehaviour o = c.m_Owner;
            if (o.m_Destroyed || o.m_GameObject == null || o.m_GameObject.m_Destroyed || !o.m_GameObject.activeInHierarchy)
            {
                Stop(c);
                return false;
            }
            return true;
        }

        static void Step(Coroutine c)
        {
            c.m_Wait = null;
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                object current = null;
                try
                {
                    more = top.MoveNext();
                    if (more) current = top.Current;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop(c);
                    return;
                }
                if (c.m_Done) return;
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                Coroutine other = current as Coroutine;
                if (other != null && other.m_Done) continue;
                c.m_Wait = current;
                c.m_YieldFrame = EngineHost.FrameCount;
                WaitForSeconds wait = current as WaitForSeconds;
                if (wait != null) c.m_ResumeAt = Time.s_Time + wait.m_Seconds;
                return;
            }
        }

        /// <summary>Resumes the coroutines of one phase: fixed (WaitForFixedUpdate), update (everything else) or
        /// end of frame (WaitForEndOfFrame).</summary>
        internal static void Resume(Phase phase)
        {
            int frame = EngineHost.FrameCount;
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Done || !Alive(c)) continue;
                object w = c.m_Wait;
                bool ready;
                if (w is WaitForFixedUpdate) ready = phase == Phase.Fixed && c.m_YieldFrame < frame;
                else if (w is WaitForEndOfFrame) ready = phase == Phase.EndOfFrame && c.m_YieldFrame <= frame;
                else if (phase != Phase.Update) ready = false;
                else if (w is WaitForSeconds) ready = c.m_YieldFrame < frame && Time.s_Time >= c.m_ResumeAt - 1e-6;
                else if (w is Coroutine) ready = ((Coroutine)w).m_Done;
                else if (w is AsyncOperation) ready = ((AsyncOperation)w).isDone;
                else if (w is CustomYieldInstruction)
                {
                    if (c.m_YieldFrame >= frame) continue;
                    try { ready = !((CustomYieldInstruction)w).keepWaiting; }
                    catch (Exception e) { Debug.LogException(e); Stop(c); continue; }
                }
                else ready = c.m_YieldFrame < frame;
                if (ready) Step(c);
            }
        }

        internal enum Phase { Fixed, Update, EndOfFrame }
    }
}
