// Stand-in for Unity's GameObject: components, activation and the lifecycle messages they get.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool isAsset;
        internal bool dontDestroyOnLoad;
        private readonly Transform _transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            isAsset = EngineHost.buildingAssets > 0;
            // Every object gets a RectTransform here; Unity gives a plain Transform unless a
            // RectTransform is asked for among the components.
            _transform = new RectTransform();
            Attach(_transform);
            EngineHost.roots.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => !destroyed && activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool InScene => !isAsset && !destroyed;

        internal void Attach(Component c)
        {
            c.gameObjectField = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// DisallowMultipleComponent is not checked here, so a second component of such a type is
        /// added; Unity refuses it and returns null.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type r in new[] { req.m_Type0, req.m_Type1 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy && !isAsset && !EngineHost.LifecycleSuspended) Lifecycle.Activate(c);
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T && !c.destroyed);
        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }
        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children) Collect(child.gameObject, includeInactive, result);
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool before = activeInHierarchy;
            activeSelfField = value;
            if (isAsset || EngineHost.LifecycleSuspended) return;
            if (!before && activeInHierarchy) OnHierarchyActivated();
            else if (before && !activeInHierarchy) OnHierarchyDeactivated();
        }

        internal void OnHierarchyActivated()
        {
            if (isAsset || !activeInHierarchy) return;
            foreach (Component c in components.ToList()) if (!c.destroyed) Lifecycle.Activate(c);
            foreach (Transform child in transform.children.ToList()) child.gameObject.OnHierarchyActivated();
        }

        internal void OnHierarchyDeactivated()
        {
            if (isAsset) return;
            foreach (Component c in components.ToList()) Lifecycle.Deactivate(c);
            foreach (Transform child in transform.children.ToList())
                if (child.gameObject.activeSelf) child.gameObject.OnHierarchyDeactivated();
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToList()) child.gameObject.DestroyNow();
            if (activeInHierarchy && !isAsset) OnHierarchyDeactivated();
            foreach (Component c in components.ToList()) c.DestroyNow(false);
            destroyed = true;
            transform.parentField?.children.Remove(transform);
            EngineHost.roots.Remove(this);
        }

        /// <summary>Calls the method of that name on every MonoBehaviour of this object (how animation events reach scripts).</summary>
        public void SendMessage(string methodName)
        {
            // Nothing happens when no script has the method; Unity's SendMessage without options
            // uses RequireReceiver and logs an error then.
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>()) Lifecycle.Send(mb, methodName);
        }
    }
}
