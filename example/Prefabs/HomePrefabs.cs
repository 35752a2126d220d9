using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The home screen's prefabs (the stand-in for the home scene's assets): the category content with
/// its continue-row parent, tab bar and category pager (the placeholder its first page), the
/// continue row, the category page and their story cards.
/// </summary>
public static class HomePrefabs
{
    public const string Content = "Home/CategoryContent";

    public static void Register()
    {
        // Only the continue row is 500 high, and only its story card gets the extra "Episode"
        // label. The other rows pass 0.
        EngineHost.RegisterPrefab("Home/ContinueCategory", () => Row<UIContinueCategory>("ContinueCategory", 500, "Episode"));
        EngineHost.RegisterPrefab("Home/Category", () => Row<UICategory>("Category", 0));
        EngineHost.RegisterPrefab("Home/RecommendCategory", () => Row<UICategory>("RecommendCategory", 0));
        // CategoryContent looks up the three row prefabs, so they must be registered before it is
        // built.
        EngineHost.RegisterPrefab(Content, CategoryContent);
    }

    static GameObject CategoryContent()
    {
        var root = Size(new GameObject("CategoryContent"), 1080, 1920);
        var scroll = Size(root.Child("Scroll"), 1080, 1920).AddComponent<HomeStoryContentScrollRect>();
        scroll.horizontal = false;
        scroll.viewport = Rect(Size(scroll.gameObject.Child("Viewport"), 1080, 1920));
        // The content is 4000 high against a 1920 viewport, which leaves the vertical scroll room
        // to move.
        scroll.content = Rect(Size(scroll.viewport.gameObject.Child("Content"), 1080, 4000));
        var tabs = Size(scroll.content.gameObject.Child("Tabs"), 1080, 100);
        var pager = Size(scroll.content.gameObject.Child("Pager"), 1080, 1920);
        var pagerScroll = pager.AddComponent<UITwoWayScroll>();
        // The pager scrolls only sideways and uses itself as the viewport. Vertical scrolling is
        // left to the outer scroll.
        pagerScroll.vertical = false;
        pagerScroll.viewport = Rect(pager);
        pagerScroll.content = Rect(Size(pager.Child("Pages"), 1080, 1920));
        // The category parent lives on the pages' content and gets the pager's LayoutElement, the
        // tab bar's rect and both scrolls.
        var parent = pagerScroll.content.gameObject.AddComponent<UICategoryParent>()
            .Set("_parent", pager.AddComponent<LayoutElement>())
            .Set("_categoryList", Rect(tabs))
            .Set("_rect", Rect(pager))
            .Set("_scroll", pagerScroll)
            .Set("_homeScrollRect", scroll);
        root.AddComponent<UICategoryContent>()
            .Set("continueTemplate", EngineHost.GetPrefab("Home/ContinueCategory").GetComponent<UIContinueCategory>())
            .Set("continueCategoryParent", scroll.content)
            .Set("categoryTemplate", EngineHost.GetPrefab("Home/Category").GetComponent<UICategory>())
            .Set("recommendCategoryTemplate", EngineHost.GetPrefab("Home/RecommendCategory"))
            .Set("categoryParent", parent)
            .Set("placeholderCategory", parent.gameObject.Label("Placeholder", "Loading...").gameObject)
            .Set("scroll", scroll)
            .Set("rect", Rect(root))
            .Set("swipeMenu", root.AddComponent<SwipeMenu>())
            .Set("categorySelect", tabs.AddComponent<UICategorySelect>())
            .Set("categoryLazyLoad", root.AddComponent<UILazyLoad>());
        return root;
    }

    /// <summary>A row: its name, a see-all button and the stories' container holding the inactive card template.</summary>
    static GameObject Row<T>(string name, float height, string episode = null) where T : Component
    {
        var row = Size(new GameObject(name), 1080, height);
        var view = row.AddComponent<T>().Set("categoryName", row.Label("Name"));
        view.Set("seeAllButton", row.Button("SeeAll"));
        var stories = row.Child("Stories");
        // The card is the template and is created inactive, so it never shows itself. Copies of it
        // are what appear.
        var card = Size(stories.Child("Story", false), 300, 400);
        card.AddComponent<Image>();
        card.AddComponent<Button>();
        card.Label("Name");
        if (episode != null) { card.Label(episode); }
        view.Set("content", Rect(stories)).Set("storyTemplate", card);
        return row;
    }

    static GameObject Size(GameObject go, float width, float height)
    {
        // Rect casts the transform, so go must carry a RectTransform or this throws
        // InvalidCastException.
        Rect(go).sizeDelta = new Vector2(width, height);
        return go;
    }

    static RectTransform Rect(GameObject go) => (RectTransform)go.transform;
}
