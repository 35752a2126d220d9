/*
 * Builds and manages the vertical list of story categories on a scrolling screen: a
 * continue-reading row that is built once and placed first, regular and recommend rows built from
 * parameter structs, and rows placed under other parents. Each row builder goes through
 * CreateCategory, which copies StoryParam data into the row's own parameter type, instantiates a
 * template, usually through UICategoryParent, and records the row in categoryList, so index-based
 * calls such as LoadStoryToMin and GetCategory follow creation order. Setup should run before rows
 * are built, since it wires scroll reporting and hands the index-changed callback and safe-area
 * height to the category parent. ClearAllCategory empties the rows and the list together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UICategoryContent : MonoBehaviour
{
    public ScrollRect GetScroll()
        => scroll;
    public RectTransform GetRect()
        => rect;
    public SwipeMenu GetSwipeMenu()
        => swipeMenu;
    public UICategorySelect GetCategorySelect()
        => categorySelect;

    /// <summary>
    /// Carries what Setup forwards: OnScroll receives a pixel offset, and OnCategoryIndexChanged
    /// and SafeAreaHeight are handed to the category parent unchanged.
    /// </summary>
    [Serializable]
    public record SetupParam
    {
        public Action<float> OnScroll;
        public Action<int, bool> OnCategoryIndexChanged;
        public float SafeAreaHeight;
    }
    /// <summary>
    /// Can be called again, and the scroll listener is then replaced, but UICategoryParent.Setup
    /// ignores every call after its first, so category callbacks passed by a later call do not take
    /// effect.
    /// </summary>
    public void Setup(SetupParam param)
    {
        if (scroll)
        {
            // Reports the content's anchored y rather than the normalized value, so callers get a
            // pixel offset that does not change meaning when the content height changes. A listener
            // of an earlier Setup call is removed first.
            scroll.onValueChanged.RemoveAllListeners();
            scroll.onValueChanged.AddListener(val =>
            {
                // Nothing is reported until both rect and the scroll content are assigned.
                if (rect && scroll.content)
                {
                    var y = scroll.content.anchoredPosition.y;
                    param.OnScroll?.Invoke(y);
                }
            });
        }

        if (categoryParent)
        {
            categoryParent.Setup(new UICategoryParent.SetupParam
            {
                onIndexChanged = param.OnCategoryIndexChanged,
                safeAreaHeight = param.SafeAreaHeight
            });
        }
    }

    /// <summary>
    /// Only sets the parent's selected index back to the first row; no scrolling happens and no
    /// index-changed callback fires.
    /// </summary>
    public void ResetSelectingIndex()
    {
        if (categoryParent)
        {
            categoryParent.SetSelectIndex(0);
        }
    }
    /// <summary>
    /// Animates the horizontal scroll to the row and then reports it through OnCategoryIndexChanged
    /// with the dragged flag false; indices outside the parent's children are ignored by the
    /// coroutine.
    /// </summary>
    public void SelectCategoryByIndex(int index)
    {
        if (categoryParent)
        {
            categoryParent.ScrollToIndex(index);
        }
    }

    [SerializeField] UIContinueCategory continueTemplate;
    /// <summary>
    /// Holds the continue row once it is built; while it is set, SetupContinueCategoryContent
    /// returns early.
    /// </summary>
    UIContinueCategory continueCategory = null;
    [SerializeField] Transform continueCategoryParent;
    [SerializeField] UICategory categoryTemplate;
    [SerializeField] GameObject recommendCategoryTemplate;
    [SerializeField] UICategoryParent categoryParent;
    /// <summary>
    /// Shown until the first real row is created; both builders destroy it, and ClearAllCategory
    /// skips any child whose name matches it.
    /// </summary>
    [SerializeField] GameObject placeholderCategory;
    [SerializeField] ScrollRect scroll;
    [SerializeField] RectTransform rect;

    [SerializeField] SwipeMenu swipeMenu;

    [SerializeField] UICategorySelect categorySelect;

    /// <summary>
    /// When assigned, rows from SetupCagetoryContent are created as the lazy loader requests their
    /// indices instead of all at once.
    /// </summary>
    [SerializeField] UILazyLoad categoryLazyLoad;

    /// <summary>
    /// Reports the padding added above the rows, which grows by the continue row's height; returns
    /// zero when there is no category parent.
    /// </summary>
    public float GetCategoryParentExtraHeight()
    {
        if (categoryParent)
        {
            return categoryParent.GetPaddingTop();
        }
        return 0;
    }

    /// <summary>
    /// Indices follow categoryList, the order in which rows were created, including rows placed
    /// under other parents; out-of-range indices are ignored.
    /// </summary>
    public void LoadStoryToMin(int index)
    {
        if (index < 0 || index >= categoryList.Count) { return; }
        categoryList[index].LoadStoryToMinCount();
    }

    /// <summary>
    /// Caller-facing story data; the builders copy it field by field into the row types, and wrap
    /// the delegates so that a null loader or callback does nothing when called.
    /// </summary>
    public struct StoryParam
    {
        public int Id;
        public string Name;
        public string EpisodeName;
        public string[] Authors;
        public string Category;
        public StoryEpisodeUpdateStatus UpdateStatus;
        public bool IsNew;
        public bool HaveNewEpisode;
        public bool IsHot;
        public bool IsLightNovel;
        public DateTime UpdateAt;
        public DateTime? StoryPassTimer;
        public Action<Action<Sprite>> LoadThumbnail;
        public Action<Action<Sprite>>[] LoadFlags;
        public Action Callback;

        public Action<Action<StoryContent.StoryPassCooldownTimerData>> SubscribeOnStoryPassCooldownTimer;
        public Action<Action<StoryContent.StoryPassCooldownTimerData>> UnsubscribeOnStoryPassCooldownTimer;
    }
    public struct ContinueCategoryParam
    {
        public string Name;
        public StoryParam[] StoryData;
        public Action OnSeeAll;
    }
    public struct CategoryParam
    {
        public string Name;
        public bool IsRecommend;
        public StoryParam[] StoryData;
        public Action OnSeeAll;
    }
    public struct FavoriteCategoryParam
    {
        public int UserId;
        public string Name;
        public StoryParam[] StoryData;
        public Action OnSeeAll;
    }
    public struct RecommendedNextStoryParam
    {
        public int UserId;
        public string Name;
        public StoryParam[] StoryData;
    }
    /// <summary>
    /// Builds the continue row only when there is at least one story, and returns immediately on
    /// later calls while the row exists.
    /// </summary>
    public void SetupContinueCategoryContent(int userId, ContinueCategoryParam param)
    {
        if (continueCategoryParent == null || continueTemplate == null ||
            param.Equals(null) || param.StoryData == null || param.StoryData.Length == 0) { return; }

        if (continueCategory) return;
        RemovePlaceHolderCategory();
        continueCategory = Instantiate(continueTemplate, continueCategoryParent).
            gameObject.GetComponent<UIContinueCategory>();

        // Keeps the continue row above every other child of its parent.
        continueCategory.gameObject.transform.SetAsFirstSibling();

        if (continueCategory != null)
        {
            var storyParams = new UIContinueCategory.StoryParam[param.StoryData.Length];
            for (int i = 0; i < storyParams.Length; i++)
            {
                var story = param.StoryData[i];
                // Each lambda captures its own copy of the story from the loop, so every entry's
                // thumbnail loader calls the loader of its own story.
                storyParams[i] = new UIContinueCategory.StoryParam
                {
                    Id = story.Id,
                    Name = story.Name,
                    EpisodeTitle = story.EpisodeName,
                    LoadThumbnail = (callback) => story.LoadThumbnail?.Invoke(callback),
                    Callback = story.Callback,
                    UpdateStatus = story.UpdateStatus,
                    UpdateAt = story.UpdateAt,
                    IsNewStory = story.IsNew,
                    HaveNewEpisode = story.HaveNewEpisode,
                    IsHot = story.IsHot
                };
            }
            continueCategory.Setup(userId, new UIContinueCategory.CategoryParam
            {
                CategoryName = param.Name,
                StoryParams = storyParams,
                SeeAll = param.OnSeeAll
            });
        }
        // Pushes the category rows down by the continue row's height; AddPaddingTop also moves the
        // parent so the rows start below it.
        if (categoryParent)
        {
            categoryParent.AddPaddingTop(continueCategory.transform.
                GetComponent<RectTransform>().sizeDelta.y);
        }
    }

    /// <summary>
    /// Rows in creation order, matching the indices used by LoadStoryToMin, GetCategory and
    /// StartLazyLoad.
    /// </summary>
    List<UICategory> categoryList = new List<UICategory>();
    /// <summary>
    /// Creates one row per entry and uses the recommend template when IsRecommend is set; with a
    /// lazy loader the rows appear as it requests indices, otherwise they are all created at once
    /// in array order.
    /// </summary>
    public void SetupCagetoryContent(int userId, CategoryParam[] param)
    {
        if (categoryLazyLoad)
        {
            categoryLazyLoad.Setup(param.Length, 5, (index) =>
            {
                // Indices that the loader requests outside the array are ignored.
                if (index < 0 || index > param.Length - 1) { return; }
                var data = param[index];
                CreateCategoryTemplate(data);
                void CreateCategoryTemplate(CategoryParam data)
                {
                    if (data.IsRecommend)
                    {
                        CreateCategory(userId, new UICategory.StoryParam[data.StoryData.Length], data.StoryData,
                                       data.Name, data.OnSeeAll, hideSeeAll: false,
                                       overrideCategoryParent: null,
                                       overrideCategoryTemplate: recommendCategoryTemplate
                                       );
                    }
                    else
                    {
                        CreateCategory(userId, new UICategory.StoryParam[data.StoryData.Length], data.StoryData,
                                       data.Name, data.OnSeeAll, hideSeeAll: false,
                                       overrideCategoryParent: null, overrideCategoryTemplate: null
                                       );
                    }
                }
            });
        }
        else
        {
            foreach (var data in param)
            {
                CreateCategoryTemplate(data);
                void CreateCategoryTemplate(CategoryParam data)
                {
                    if (data.IsRecommend)
                    {
                        CreateCategory(userId, new UICategory.StoryParam[data.StoryData.Length], data.StoryData,
                                       data.Name, data.OnSeeAll, hideSeeAll: false,
                                       overrideCategoryParent: null,
                                       overrideCategoryTemplate: recommendCategoryTemplate
                                       );
                    }
                    else
                    {
                        CreateCategory(userId, new UICategory.StoryParam[data.StoryData.Length], data.StoryData,
                                       data.Name, data.OnSeeAll, hideSeeAll: false,
                                       overrideCategoryParent: null, overrideCategoryTemplate: null
                                       );
                    }
                }
            }
        }
    }
    /// <summary>
    /// showSeeAll is passed inverted as hideSeeAll, so the default of false hides the see-all
    /// button; an empty story array still builds a row.
    /// </summary>
    public void SetupProfileStoryCagetoryContent(FavoriteCategoryParam param,
                                                 Transform overrideCategoryParent = null,
                                                 GameObject overrideCategory = null,
                                                 bool showSeeAll = false
                                                 )
    {
        if (param.Equals(null)) { return; }
        if (param.StoryData == null) { return; }
        CreateCategory(param.UserId, new UICategory.StoryParam[param.StoryData.Length], param.StoryData, param.Name,
                       param.OnSeeAll, !showSeeAll, overrideCategoryParent, overrideCategory);
    }
    /// <summary>
    /// Unlike the profile builder, an empty story array creates no row, and the see-all button is
    /// always hidden with no callback.
    /// </summary>
    public void SetupRecommendedNextStoryCagetoryContent(RecommendedNextStoryParam param,
                                                         Transform overrideCategoryParent = null,
                                                         GameObject overrideCategoryTemplate = null
                                                         )
    {
        if (param.Equals(null)) { return; }
        if (param.StoryData == null) { return; }
        if (param.StoryData.Length == 0) { return; }
        CreateCategory(param.UserId, new UICategory.StoryParam[param.StoryData.Length], param.StoryData,
                       param.Name, null, hideSeeAll: true,
                       overrideCategoryParent: overrideCategoryParent,
                       overrideCategoryTemplate: overrideCategoryTemplate
                       );
    }

    /// <summary>
    /// Destroy is deferred, so the placeholder stays in the hierarchy until the end of the frame.
    /// </summary>
    void RemovePlaceHolderCategory()
    {
        if (placeholderCategory == null) { return; }
        Destroy(placeholderCategory);
    }

    /// <summary>
    /// Every builder passes a storyParams array of the same length as storyData, and the copy loop
    /// relies on that.
    /// </summary>
    void CreateCategory(int UserId, UICategory.StoryParam[] storyParams, StoryParam[] storyData, string categoryName,
                        Action onSeeAll, bool hideSeeAll = false,
                        Transform overrideCategoryParent = null, GameObject overrideCategoryTemplate = null
                        )
    {
        // If the override template object has no UICategory component, template becomes null and
        // no row is created.
        var template = overrideCategoryTemplate != null ? overrideCategoryTemplate.GetComponent<UICategory>() :
                       categoryTemplate;

        if (template == null) { return; }
        RemovePlaceHolderCategory();
        UICategory obj = null;
        // Without an override parent, the row goes through UICategoryParent.AddChild, which marks
        // the parent's layout dirty; with an override parent, the row is instantiated directly and
        // the category parent is not involved.
        if (overrideCategoryParent == null)
        {
            obj = categoryParent.AddChild(template.gameObject).GetComponent<UICategory>();
        }
        else
        {
            obj = Instantiate(template, overrideCategoryParent);
        }

        var category = obj.GetComponent<UICategory>();
        if (category != null)
        {
            for (int i = 0; i < storyParams.Length; i++)
            {
                var story = storyData[i];
                storyParams[i].Id = story.Id;
                storyParams[i].Name = story.Name;
                storyParams[i].Authors = story.Authors;
                storyParams[i].Category = story.Category;
                // The wrappers call the caller's delegates only when invoked, so a null loader or
                // callback simply does nothing.
                storyParams[i].LoadThumbnail = (callback) => story.LoadThumbnail?.Invoke(callback);
                storyParams[i].Callback = () => story.Callback?.Invoke();
                storyParams[i].StoryPassTimer = story.StoryPassTimer;
                storyParams[i].SubscribeOnStoryPassCooldownTimer = story.SubscribeOnStoryPassCooldownTimer;
                storyParams[i].UnsubscribeOnStoryPassCooldownTimer = story.UnsubscribeOnStoryPassCooldownTimer;
                storyParams[i].UpdateStatus = story.UpdateStatus;
                storyParams[i].UpdateAt = story.UpdateAt;
                storyParams[i].IsNew = story.IsNew;
                storyParams[i].HaveNewEpisode = story.HaveNewEpisode;
                storyParams[i].IsHot = story.IsHot;
                storyParams[i].IsLightNovel = story.IsLightNovel;
                storyParams[i].LoadFlag = story.LoadFlags;
            }
            // Takes the category parent's last child index, which is the new row's position when
            // it was added through AddChild; a row whose index comes out as 0 starts with an
            // InitialCount of 9, and every other row starts with 0.
            var categoryIndex = categoryParent != null ? categoryParent.GetChildCount() - 1 : -1;
            // An empty story list always hides see-all, whatever hideSeeAll says; CheckCondition
            // is true only for the row the parent has selected while it is not animating a
            // horizontal scroll.
            category.Setup(new UICategory.CategoryParam
            {
                CategoryName = categoryName,
                HideSeeAll = storyParams.Length == 0 ? true : hideSeeAll,
                SeeAll = () => onSeeAll?.Invoke(),
                StoryParams = storyParams,
                UserId = UserId,
                InitialCount = categoryIndex == 0 ? 9 : 0,
                ScrollRect = scroll,
                Index = categoryIndex,
                UpdateContentHeight = (float newHeight) =>
                {
                    if (categoryParent)
                    {
                        categoryParent.UpdateContentHeight();
                    }
                },
                CheckCondition = (index) => categoryParent != null && !categoryParent.Scrolling && categoryParent.SelectingIndex == index
            });
            categoryList.Add(category);
            // Rebuilds the scroll content layout at once, so its size includes the new row in this
            // frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(scroll.content);
        }
    }
    /// <summary>
    /// Walks the children from last to first and destroys them immediately, so indices of children
    /// not yet visited stay valid and the child count drops at once; a placeholder matched by name
    /// survives.
    /// </summary>
    public void ClearAllCategory()
    {
        if (!categoryParent) { return; }
        for (int i = categoryParent.GetChildCount() - 1; i >= 0; i--)
        {
            var obj = categoryParent.GetChild(i).gameObject;
            if ((placeholderCategory == null) ||
                (placeholderCategory != null && obj.name != placeholderCategory.name))
            {
                categoryParent.DestroyChild(i, true);
            }
        }
        // Clearing categoryList keeps it aligned with the emptied parent; the continue row lives
        // under its own parent and is not removed here.
        categoryList.Clear();
        if (categorySelect)
        {
            categorySelect.ClearChild();
        }
    }

    /// <summary>
    /// Tells every recorded row, including rows under other parents, that it may begin lazy
    /// loading.
    /// </summary>
    public void StartLazyLoad()
    {
        foreach (var item in categoryList)
        {
            item.SetReadyLazyLoad();
        }
    }

    public UICategory GetCategory(int index)
    {
        if (index < 0 || index >= categoryList.Count) return null;
        return categoryList[index];
    }

    /// <summary>
    /// On both disable and enable, inertia is stopped and the view is reset to the top (normalized
    /// position 1), so the screen reopens scrolled to the top.
    /// </summary>
    protected void OnDisable()
    {
        SetScrollPosition(1);
    }

    protected void OnEnable()
    {
        SetScrollPosition(1);
    }

    private void SetScrollPosition(float pos)
    {
        if (scroll != null)
        {
            scroll.StopMovement();
            scroll.verticalNormalizedPosition = Math.Clamp(pos, 0.0f, 1.0f);
        }
    }
}
