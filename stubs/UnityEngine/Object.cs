// Stand-in for Unity's UnityEngine.Object: names, Instantiate, Destroy and the destroyed-equals-null rule.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : (other == null && destroyed);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        /// <summary>
        /// worldPositionStays is ignored here, so a copy is always parented as if it were false.
        /// Unity keeps the world position when it is true.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Instantiate(original, parent);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            // An Object that is neither a GameObject nor a Component comes back as the original
            // itself, while Unity returns a new copy.
            if (source == null) return original;
            GameObject copy = Cloner.Clone(source, parent);
            if (original is GameObject) return copy as T;
            int index = source.components.IndexOf((Component)(object)original);
            return copy.components[index] as T;
        }

        public static void Destroy(Object obj)
        {
            if (obj) EngineHost.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component comp) comp.DestroyNow();
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            // Any GameObject marks its topmost root here. Unity only keeps root objects and warns
            // when it is given a child.
            if (go) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (GameObject go in EngineHost.AllSceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) result.Add(g);
                foreach (Component comp in go.components)
                    if (comp is T t && (comp is not Behaviour b || b.enabled)) result.Add(t);
            }
            return result.ToArray();
        }
    }

    /// <summary>Copies a GameObject hierarchy the way Instantiate does.</summary>
    internal static class Cloner
    {
        public static GameObject Clone(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            using (EngineHost.SuspendLifecycle())
            {
                copy = CopyTree(source, map);
                foreach (var pair in map)
                    if (pair.Key is Component from && pair.Value is Component to && from is not Transform)
                        CopyFields(from, to, map);
                copy.name = source.name + "(Clone)";
                copy.transform.SetParent(parent, false);
            }
            copy.OnHierarchyActivated();
            return copy;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { activeSelfField = source.activeSelf, isAsset = false };
            map[source] = go;
            map[source.transform] = go.transform;
            var t = (RectTransform)go.transform;
            var st = (RectTransform)source.transform;
            t.sizeDelta = st.sizeDelta;
            t.anchoredPosition = st.anchoredPosition;
            t.pivot = st.pivot;
            foreach (Component comp in source.components)
            {
                if (comp is Transform) continue;
                Component c = (Component)Activator.CreateInstance(comp.GetType(), true);
                go.Attach(c);
                if (comp is Behaviour b) ((Behaviour)c).enabledField = b.enabled;
                map[comp] = c;
            }
            foreach (Transform child in source.transform.children.ToList())
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
            }
            return go;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                if (type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) continue;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && type.Assembly == typeof(Object).Assembly) continue;
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), true) || type.Assembly == typeof(Object).Assembly;
                    if (!serialized || f.IsDefined(typeof(NonSerializedAttribute), true)) continue;
                    if (f.FieldType.IsSubclassOf(typeof(Delegate))) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case Array a when typeof(Object).IsAssignableFrom(a.GetType().GetElementType()):
                    Array na = (Array)a.Clone();
                    for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map), i);
                    return na;
                case Events.UnityEventBase e:
                    var fresh = (Events.UnityEventBase)Activator.CreateInstance(e.GetType());
                    foreach (var (target, method) in e.persistentCalls) fresh.persistentCalls.Add(((Object)Remap(target, map), method));
                    return fresh;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    IList nl = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) nl.Add(Remap(item, map));
                    return nl;
                case string: return value;
                default:
                    Type t = value.GetType();
                    if (!t.IsClass || !t.IsDefined(typeof(SerializableAttribute), false) || t.GetConstructor(Type.EmptyTypes) == null) return value;
                    object copy = Activator.CreateInstance(t);
                    CopyFields(value, copy, map);
                    return copy;
            }
        }
    }
}
