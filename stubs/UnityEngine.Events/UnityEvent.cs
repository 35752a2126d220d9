// Stand-in for Unity's UnityEvent: persistent calls (set up in a prefab, kept by Instantiate and pointed at the
// copy), then runtime listeners (not copied), each invoked in the order added.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> listeners = new List<Delegate>();
        [NonSerialized] internal readonly List<(Object target, MethodInfo method)> persistentCalls = new List<(Object, MethodInfo)>();

        public void RemoveAllListeners() => listeners.Clear();
        public int GetListenerCount() => listeners.Count;
        protected void Add(Delegate d) => listeners.Add(d);
        protected void Remove(Delegate d)
        {
            listeners.RemoveAll(l => l.Equals(d));
        }

        /// <summary>Runs the persistent calls (a call whose target is gone is skipped); the runtime listeners run after.</summary>
        protected void InvokePersistent(params object[] args)
        {
            foreach (var (target, method) in persistentCalls.ToArray())
            {
                if (!target) continue;
                try { method.Invoke(target, method.GetParameters().Select((p, i) => i < args.Length ? args[i] : p.DefaultValue).ToArray()); }
                catch (TargetInvocationException ex) { ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke()
        {
            InvokePersistent();
            foreach (Delegate d in listeners.ToArray()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (Delegate d in listeners.ToArray()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
