// Stand-in for the engine's UnityEngine.Events.UnityEventBase: the runtime listener list shared by every UnityEvent.
// Listeners added at run time are not serialized, as in the engine, so a cloned object's events start empty.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] List<Delegate> m_Calls;

        List<Delegate> Calls
        {
            get { return m_Calls ?? (m_Calls = new List<Delegate>()); }
        }

        protected void AddCall(Delegate call)
        {
            Calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            Calls.RemoveAll(d => d.Equals(call));
        }

        /// <summary>A snapshot, so listeners added or removed while the event runs take effect on the next call.</summary>
        protected Delegate[] GetCalls()
        {
            return Calls.ToArray();
        }

        public void RemoveAllListeners()
        {
            Calls.Clear();
        }
    }
}
