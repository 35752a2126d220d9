/*
 * Hosts the category rows as children laid out side by side, snaps the horizontal scroll to one
 * row at a time, and sets its own height to fit the selected row. Setup, which runs only once,
 * hooks drag begin and drag end on the two-way scroll; the drag distance picks a direction, and
 * ScrollToTarget animates to the neighbouring row, updates the selected index and reports it. The
 * selected index is shared with UpdateContentHeight, which LateUpdate runs whenever AddChild or a
 * scroll marks the layout dirty, so the height follows whichever row is selected.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class UICategoryParent : MonoBehaviour
{
    [SerializeField] LayoutElement _parent;
    [SerializeField] RectTransform _categoryList;
    [SerializeField] RectTransform _rect;
    [SerializeField] UITwoWayScroll _scroll;
    [SerializeField] UILazyLoad _lazyLoad;
    [SerializeField] HomeStoryContentScrollRect _homeScrollRect;
    /// <summary>
    /// Read from the root RectTransform in Setup and zero before that, which makes the drag
    /// threshold zero.
    /// </summary>
    private Vector2 _rootSize = Vector2.zero;
    bool _dirty;
    int _selectingIndex;
    float _startDragX;
    /// <summary>
    /// Holds -1, 0 or 1, the row offset that a finished drag moves to; it is reset to 0 after every
    /// scroll.
    /// </summary>
    int _scrollDir;
    Action<int, bool> _onIndexChanged;
    bool _initialized = false;
    bool _scrolling = false;
    /// <summary>
    /// Padding accumulates rounded to whole pixels while the position moves by the exact value; for
    /// example, 180.6 adds 181 to the padding and moves the rect down by 180.6.
    /// </summary>
    public void AddPaddingTop(float value)
    {
        var rounded = Mathf.RoundToInt(value);
        _paddingTop += rounded;
        RectTransform rt = transform as RectTransform;
        if (rt)
        {
            rt.anchoredPosition = rt.anchoredPosition - new Vector2(0, value);
        }
    }
    float _paddingTop;
    public float GetPaddingTop() { return _paddingTop; }
    float _extraHeight;
    public void AddExtraHeight(float value)
    {
        _extraHeight += value;
    }

    public bool Scrolling
    {
        get { return _scrolling; }
    }
    public int SelectingIndex { get { return _selectingIndex; } }

    public struct SetupParam
    {
        public Action<int, bool> onIndexChanged;
        public float safeAreaHeight;
    }

    public void Setup(SetupParam param)
    {
        // Later calls are ignored, so the drag listeners are added only once.
        if (_initialized) return;
        if (_scroll)
        {
            _scroll.AddOnBeginDragListener((Vector2 val) =>
            {
                _startDragX = Pointer.current.position.ReadValue().x;
            });

            _scroll.AddOnEndDragListener((Vector2 val) =>
            {
                float endDragX = Pointer.current.position.ReadValue().x;
                // A drag must cover at least a tenth of the root width to change rows; with a root
                // 1080 wide, a pointer moving from 600 to 400 exceeds 108, and because the pointer
                // moved left, the direction is 1, toward the next row.
                if (Mathf.Abs(endDragX - _startDragX) >= _rootSize.x * 0.1f)
                {
                    _scrollDir = endDragX > _startDragX ? -1 : 1;
                }
                else
                {
                    _scrollDir = 0;
                }
                ScrollToNearestContent();
            });
        }
        if (transform.root.TryGetComponent<RectTransform>(out var rt))
        {
            _rootSize = rt.sizeDelta;
        }
        _onIndexChanged = param.onIndexChanged;
        AddExtraHeight(param.safeAreaHeight);
        _initialized = true;
    }

    void ScrollToNearestContent()
    {
        int childCount = _scroll.content.childCount;
        if (childCount == 0) return;

        // Clamped, so a drag past either end snaps back to the first or last row.
        int nextIndex = Mathf.Clamp(_selectingIndex + _scrollDir, 0, childCount - 1);

        StartCoroutine(ScrollToTarget(nextIndex, true));
    }

    public void SetSelectIndex(int index)
    {
        _selectingIndex = index;
    }

    public void ScrollToIndex(int index)
    {
        StartCoroutine(ScrollToTarget(index, false));
    }

    /// <summary>
    /// Returns at once for an index outside the content's children.
    /// </summary>
    IEnumerator ScrollToTarget(int targetIndex, bool isDragged = true)
    {
        RectTransform content = _scroll.content;
        if (targetIndex < 0 || targetIndex >= content.childCount) yield break;

        RectTransform target = content.GetChild(targetIndex) as RectTransform;
        if (target == null) yield break;

        // A row not yet loaded to its minimum may raise the home scroll's vertical position before
        // moving; this code only ever increases that position, and then the row loads its minimum
        // story count.
        if (target.TryGetComponent<UICategory>(out var category))
        {
            if (_homeScrollRect && !category.IsLoadedToMin())
            {
                float contentHeight = _homeScrollRect.content.rect.height;
                float newPos = 1 - (464f - (Screen.height - Screen.safeArea.yMax)) / (contentHeight - _rootSize.y);
                if (newPos > _homeScrollRect.verticalNormalizedPosition)
                {
                    _homeScrollRect.verticalNormalizedPosition = newPos;
                }
            }
            category.LoadStoryToMinCount();
        }

        _scrolling = true;
        _selectingIndex = targetIndex;

        // Lerps over 0.13 seconds and recomputes the target each frame, since the layout can
        // change while the animation runs; it then sets the exact end position, so uneven frame
        // times leave no gap.
        float duration = 0.13f;
        float elapsed = 0f;

        float startPos = _scroll.horizontalNormalizedPosition;
        _dirty = true;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            _scroll.horizontalNormalizedPosition = Mathf.Lerp(startPos, GetNormalizedPosition(), elapsed / duration);
            yield return null;
        }
        _scroll.horizontalNormalizedPosition = GetNormalizedPosition();
        _scrollDir = 0;
        // isDragged is true for drag snaps and false for ScrollToIndex.
        _onIndexChanged?.Invoke(_selectingIndex, isDragged);
        _scrolling = false;
        // Maps the row's local x to a normalized position: a row at 1620 with a 1080-wide viewport
        // and 3240-wide content gives (1620 - 540) / (3240 - 1080) = 0.5, and the result is
        // clamped to 0..1.
        float GetNormalizedPosition()
        {
            float centerX = target.localPosition.x;
            float viewportCenter = _scroll.viewport.rect.width / 2.0f;
            float contentWidth = content.rect.width;
            return Mathf.Clamp01((centerX - viewportCenter) / (contentWidth - _scroll.viewport.rect.width));
        }
    }

    /// <summary>
    /// Recomputes the height at most once per frame after a change, adding 120 pixels on top of the
    /// usual margins.
    /// </summary>
    void LateUpdate()
    {
        if (_dirty)
        {
            Canvas.ForceUpdateCanvases();
            UpdateContentHeight(120f);
            _dirty = false;
        }
    }

    /// <summary>
    /// The height is the selected row's content height plus extraHeight, a fixed 60, the safe-area
    /// extra, the category list height and the top padding, but never less than the root height;
    /// for example, 900 + 0 + 60 + 80 + 100 + 0 = 1140, which is raised to 1920 on a root 1920
    /// high. Nothing changes when the selected index is out of range or the selected child has no
    /// UICategory.
    /// </summary>
    public void UpdateContentHeight(float extraHeight = 0.0f)
    {
        if (_selectingIndex >= transform.childCount ||
            _selectingIndex < 0) { return; }
        var child = transform.GetChild(_selectingIndex);
        Canvas.ForceUpdateCanvases();
        extraHeight += 60f + _extraHeight;
        if (_categoryList)
        {
            extraHeight += _categoryList.rect.height + _paddingTop;
        }
        if (child.TryGetComponent<UICategory>(out var targetCategory))
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(targetCategory.GetContent());
            float height = targetCategory.GetContentHeight() + extraHeight;
            float maxValue = Mathf.Max(_rootSize.y, height);
            if (_parent)
            {
                _parent.preferredHeight = maxValue;
            }
            if (_rect)
            {
                _rect.sizeDelta = new Vector2(_rect.rect.width, maxValue);
            }
        }
    }

    public GameObject AddChild(GameObject template)
    {
        if (!template) { return null; }
        // Marks the layout dirty so that LateUpdate resizes the parent afterwards.
        GameObject obj = Instantiate(template, transform);
        _dirty = true;
        return obj;
    }

    public int GetChildCount()
    {
        return transform.childCount;
    }
    /// <summary>
    /// Immediate removal lowers childCount right away, which loops that walk indices backwards rely
    /// on; the deferred path keeps the child until the end of the frame.
    /// </summary>
    public void DestroyChild(int index, bool immediate = false)
    {
        if (index >= transform.childCount) { return; }
        if (immediate)
        {
            DestroyImmediate(transform.GetChild(index).gameObject);
        }
        else
        {
            Destroy(transform.GetChild(index).gameObject);
        }
    }

    public Transform GetChild(int index)
    {
        return transform.GetChild(index);
    }

    public Transform GetCurrentSelectChild()
    {
        return GetChild(_selectingIndex);
    }
}
