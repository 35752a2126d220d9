using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A scroll rect that tells its listeners where a drag began and where it ended.
/// </summary>
public class UITwoWayScroll : ScrollRect
{
    Action<Vector2> onBeginDrag;
    Action<Vector2> onEndDrag;

    public void AddOnBeginDragListener(Action<Vector2> listener)
    {
        onBeginDrag += listener;
    }

    public void AddOnEndDragListener(Action<Vector2> listener)
    {
        onEndDrag += listener;
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        onBeginDrag?.Invoke(eventData.position);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        onEndDrag?.Invoke(eventData.position);
    }
}
