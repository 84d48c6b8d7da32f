// Stand-in for the Unity engine (UnityEngine.Events): UnityAction delegates and UnityEvent, which really calls its listeners in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();
        public void RemoveAllListeners() { listeners.Clear(); }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.RemoveAll(d => d.Equals(call)); }

        public void Invoke()
        {
            foreach (Delegate d in listeners.ToArray())
                ((UnityAction)d)();
        }
    }
}
