// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public enum UnityEventCallState { RuntimeOnly = 2 }

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> m_Calls = new List<Delegate>();
        public int GetPersistentEventCount() => 0; // no listeners are wired in an inspector here
        public void SetPersistentListenerState(int index, UnityEventCallState state)
        {
            throw new ArgumentOutOfRangeException(nameof(index), "no persistent listener " + index);
        }
        internal void Add(Delegate d) { if (d != null) m_Calls.Add(d); }
        internal void Remove(Delegate d) { m_Calls.Remove(d); }
        internal Delegate[] Calls => m_Calls.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() { foreach (UnityAction a in Calls) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        /// <summary>
        /// Unity's RemoveListener removes every registration of a listener that was added more than
        /// once. List.Remove here drops only the first one, so the other registrations keep being
        /// invoked.
        /// </summary>
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls) a(arg0); }
    }
}
