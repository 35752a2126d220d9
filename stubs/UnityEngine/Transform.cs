// Stand-in for Unity's Transform and RectTransform: parent, sibling order, positions and sizes as plain state.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 _localPosition;

        public Transform parent { get => parentField; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform root => parentField == null ? this : parentField.root;
        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Vector3 position
        {
            // Only parent positions are summed here. Unity also applies parent rotation and scale.
            get => parentField == null ? _localPosition : parentField.position + _localPosition;
            set => _localPosition = parentField == null ? value : value - parentField.position;
        }

        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => parentField == null ? EngineHost.roots.IndexOf(gameObject) : parentField.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            // Root objects keep their order here, whereas Unity reorders them within the scene.
            if (parentField == null) return;
            parentField.children.Remove(this);
            parentField.children.Insert(System.Math.Clamp(index, 0, parentField.children.Count), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public Vector3 InverseTransformPoint(Vector3 point) => point - position;
        public Transform Find(string n)
        {
            // Only the names of direct children match. Unity's Find also accepts slash-separated
            // paths.
            foreach (Transform child in children) if (child.name == n) return child;
            return null;
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentField) return;
            GameObject go = gameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 world = position;
            if (parentField != null) parentField.children.Remove(this);
            else EngineHost.roots.Remove(go);
            parentField = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                if (newParent.gameObject.isAsset != go.isAsset) MarkAsset(go, newParent.gameObject.isAsset);
            }
            else EngineHost.roots.Add(go);
            if (worldPositionStays) position = world;
            if (go.isAsset || EngineHost.LifecycleSuspended) return;
            if (!wasActive && go.activeInHierarchy) go.OnHierarchyActivated();
            else if (wasActive && !go.activeInHierarchy) go.OnHierarchyDeactivated();
        }

        internal static void MarkAsset(GameObject go, bool asset)
        {
            go.isAsset = asset;
            foreach (Transform child in go.transform.children) MarkAsset(child.gameObject, asset);
        }

        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
    }
}
