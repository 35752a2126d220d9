// Stand-in for Unity's ScrollRect, LayoutElement and LayoutRebuilder: positions and sizes are plain state.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Content is anchored at the viewport's top-left: vertical position 1 is the top (content y = 0),
    /// horizontal position 0 is the left (content x = 0). A moved content raises onValueChanged in
    /// LateUpdate and moves the scrollbars, as Unity does.
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        private Vector2 prevPosition;

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public Scrollbar verticalScrollbar { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        private RectTransform viewRect => viewport ? viewport : transform as RectTransform;
        private float Hidden(int axis) => axis == 0 ? content.rect.width - viewRect.rect.width : content.rect.height - viewRect.rect.height;

        public float horizontalNormalizedPosition
        {
            get => content && Hidden(0) > 0 ? -content.anchoredPosition.x / Hidden(0) : 0;
            set { if (content && Hidden(0) > 0) content.anchoredPosition = new Vector2(-value * Hidden(0), content.anchoredPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            get => content && Hidden(1) > 0 ? 1 - content.anchoredPosition.y / Hidden(1) : 0;
            set { if (content && Hidden(1) > 0) content.anchoredPosition = new Vector2(content.anchoredPosition.x, (1 - value) * Hidden(1)); }
        }

        public Vector2 normalizedPosition => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);

        /// <summary>No inertia runs in the stand-in: the content moves only with the pointer, so nothing is left moving.</summary>
        public void StopMovement() { }

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }

        /// <summary>Moves the content with the pointer along the enabled axes.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!content || !IsActive()) return;
            Vector2 p = content.anchoredPosition;
            content.anchoredPosition = new Vector2(horizontal ? p.x + eventData.delta.x : p.x, vertical ? p.y + eventData.delta.y : p.y);
        }

        protected override void OnEnable()
        {
            if (content) prevPosition = content.anchoredPosition;
        }

        protected virtual void LateUpdate()
        {
            if (!content || content.anchoredPosition == prevPosition) return;
            prevPosition = content.anchoredPosition;
            if (verticalScrollbar) verticalScrollbar.value = verticalNormalizedPosition;
            onValueChanged.Invoke(normalizedPosition);
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
    }

    public static class LayoutRebuilder
    {
        /// <summary>No layout groups run in the stand-in: sizes are what the code sets, so there is nothing to rebuild.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
