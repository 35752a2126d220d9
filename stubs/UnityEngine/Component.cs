// Stand-in for Unity's Component, Behaviour and MonoBehaviour, with the engine-called messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectField;

        public GameObject gameObject => gameObjectField;
        public Transform transform => gameObjectField?.transform;
        public override string name { get => gameObjectField?.name; set { if (gameObjectField != null) gameObjectField.name = value; } }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T GetComponentInParent<T>()
        {
            // The walk also looks at inactive objects, while Unity's call without includeInactive
            // skips components on inactive objects.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>What the screen print shows of this component, or null.</summary>
        internal virtual string Describe() => null;

        internal void DestroyNow(bool deactivate = true)
        {
            if (destroyed) return;
            if (this is Transform && deactivate) { gameObject.DestroyNow(); return; }
            if (deactivate && gameObject.activeInHierarchy) Lifecycle.Deactivate(this);
            if (this is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                if (mb.awoken) Lifecycle.Send(mb, "OnDestroy");
            }
            destroyed = true;
            if (deactivate) gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        internal bool awoken, enabledRun, started;

        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (!awoken || gameObject == null || !gameObject.activeInHierarchy || gameObject.isAsset) return;
                if (value) Lifecycle.Activate(this); else Lifecycle.Deactivate(this);
            }
        }

        public bool isActiveAndEnabled => enabledField && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine, null);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.Stop();
        }

        /// <summary>Stops the coroutines of the iterator method of that name, however they were started.</summary>
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in coroutines.ToList()) if (co.MethodName == methodName) co.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines.ToList()) co.Stop();
        }
    }

    /// <summary>Sends the engine's messages (Awake, OnEnable, Start, Update ...) by name, as Unity does.</summary>
    internal static class Lifecycle
    {
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        public static MethodInfo Find(Type type, string message)
        {
            if (cache.TryGetValue((type, message), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) break;
            }
            return cache[(type, message)] = m;
        }

        public static void Send(MonoBehaviour mb, string message)
        {
            MethodInfo m = Find(mb.GetType(), message);
            if (m == null) return;
            try
            {
                object result = m.Invoke(mb, null);
                if (result is IEnumerator e && mb.gameObject.activeInHierarchy) new Coroutine(mb, e, message).Step();
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                // The script's exception is rethrown to whoever sent the message, so it stops the
                // caller's frame; Unity instead logs exceptions thrown from its messages and goes
                // on with the frame.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        public static void Activate(Component c)
        {
            if (c is not Behaviour b || c.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                if (b is MonoBehaviour mb0) Send(mb0, "Awake");
                if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            }
            if (b.enabledField && !b.enabledRun)
            {
                b.enabledRun = true;
                if (b is MonoBehaviour mb) Send(mb, "OnEnable");
                if (!b.started) EngineHost.pendingStart.Add(b);
            }
        }

        public static void Deactivate(Component c)
        {
            if (c is not Behaviour b || !b.awoken) return;
            if (b.enabledRun)
            {
                b.enabledRun = false;
                if (b is MonoBehaviour mb) Send(mb, "OnDisable");
            }
            if (b is MonoBehaviour m && !b.gameObject.activeInHierarchy) m.StopAllCoroutines();
        }
    }
}
