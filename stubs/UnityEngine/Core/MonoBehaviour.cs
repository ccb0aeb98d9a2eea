// Stand-in for the engine's UnityEngine.MonoBehaviour: the base of the game's scripts. Messages (Awake, OnEnable,
// Start, Update, ...) are found by reflection and run by EngineHost; coroutines run on its scheduler.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_OnEnableCalled;
        internal bool m_Started;
        internal bool m_StartQueued;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("Coroutine routine is null"); return null; }
            if (m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return CoroutineScheduler.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this) CoroutineScheduler.Stop(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (Coroutine c in CoroutineScheduler.s_Running.ToArray())
                if (c.m_Owner == this && c.m_Routine == routine) CoroutineScheduler.Stop(c);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in CoroutineScheduler.s_Running.ToArray())
                if (c.m_Owner == this) CoroutineScheduler.Stop(c);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        /// <summary>Brings the script in line with its object's state: Awake on first activation, then OnEnable or
        /// OnDisable when the effective enabled state changes (Start is queued on the first OnEnable).</summary>
        internal void RefreshState()
        {
            if (m_Destroyed || m_GameObject == null) return;
            if (!m_Awoken && m_GameObject.activeInHierarchy)
            {
                m_Awoken = true;
                Messages.Send(this, "Awake");
                if (m_Destroyed) return;
            }
            bool on = m_Enabled && m_GameObject.activeInHierarchy && m_Awoken;
            if (on && !m_OnEnableCalled)
            {
                m_OnEnableCalled = true;
                if (!m_Started && !m_StartQueued) { m_StartQueued = true; EngineHost.s_PendingStart.Add(this); }
                Messages.Send(this, "OnEnable");
            }
            else if (!on && m_OnEnableCalled)
            {
                m_OnEnableCalled = false;
                Messages.Send(this, "OnDisable");
            }
        }
    }
}
