// Stand-in for the Unity editor's UnityEventTools: what the inspector does when a prefab's event is wired to a
// method of an object, used by the host's prefab builders.
using System;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) => Add(unityEvent, call);
        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) => Add(unityEvent, call);

        private static void Add(UnityEventBase unityEvent, Delegate call)
        {
            if (call.Target is not Object target) throw new ArgumentException("A persistent listener must be a method of a UnityEngine.Object.");
            unityEvent.persistentCalls.Add((target, call.Method));
        }
    }
}
