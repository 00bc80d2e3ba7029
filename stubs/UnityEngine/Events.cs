// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public enum UnityEventCallState { Off = 0, EditorAndRuntime = 1, RuntimeOnly = 2 }

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> m_Calls = new List<Delegate>();
        public int GetPersistentEventCount() => 0; // no listeners are wired in an inspector here
        public void SetPersistentListenerState(int index, UnityEventCallState state)
        {
            throw new ArgumentOutOfRangeException(nameof(index), "no persistent listener " + index);
        }
        public void RemoveAllListeners() => m_Calls.Clear();
        internal void Add(Delegate d) { if (d != null) m_Calls.Add(d); }
        internal void Remove(Delegate d) { m_Calls.Remove(d); }
        internal Delegate[] Calls => m_Calls.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (UnityAction a in Calls) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls) a(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in Calls) a(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> a in Calls) a(arg0, arg1, arg2); }
    }
}
