using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The home screen's prefabs (the stand-in for the home scene's assets): the category content with
/// its continue-row parent, tab bar and category pager, the continue row, the category page and its
/// story card.
/// </summary>
public static class HomePrefabs
{
    public const string Content = "Home/CategoryContent";

    public static void Register()
    {
        EngineHost.RegisterPrefab("Home/ContinueCategory", () => Row<UIContinueCategory>("ContinueCategory", 500, "Episode"));
        EngineHost.RegisterPrefab("Home/Category", () => Row<UICategory>("Category", 0));
        EngineHost.RegisterPrefab("Home/RecommendCategory", () => Row<UICategory>("RecommendCategory", 0));
        EngineHost.RegisterPrefab(Content, CategoryContent);
    }

    static GameObject CategoryContent()
    {
        var root = Node("CategoryContent", null, 1080, 1920);
        var view = root.AddComponent<UICategoryContent>();
        var scroll = Node("Scroll", root, 1080, 1920).AddComponent<HomeStoryContentScrollRect>();
        scroll.horizontal = false;
        scroll.viewport = Rect(Node("Viewport", scroll.gameObject, 1080, 1920));
        scroll.content = Rect(Node("Content", scroll.viewport.gameObject, 1080, 4000));
        var tabs = Node("Tabs", scroll.content.gameObject, 1080, 100);
        var pager = Node("Pager", scroll.content.gameObject, 1080, 1920);
        var pagerScroll = pager.AddComponent<UITwoWayScroll>();
        pagerScroll.vertical = false;
        pagerScroll.viewport = Rect(pager);
        var pages = Node("Pages", pager, 1080, 1920);
        pagerScroll.content = Rect(pages);
        var parent = pages.AddComponent<UICategoryParent>();
        Set(parent, "_parent", pager.AddComponent<LayoutElement>());
        Set(parent, "_categoryList", Rect(tabs));
        Set(parent, "_rect", Rect(pager));
        Set(parent, "_scroll", pagerScroll);
        Set(parent, "_homeScrollRect", scroll);
        Set(view, "continueTemplate", EngineHost.GetPrefab("Home/ContinueCategory").GetComponent<UIContinueCategory>());
        Set(view, "continueCategoryParent", scroll.content);
        Set(view, "categoryTemplate", EngineHost.GetPrefab("Home/Category").GetComponent<UICategory>());
        Set(view, "recommendCategoryTemplate", EngineHost.GetPrefab("Home/RecommendCategory"));
        Set(view, "categoryParent", parent);
        Set(view, "placeholderCategory", Label("Placeholder", pages, "Loading..."));
        Set(view, "scroll", scroll);
        Set(view, "rect", Rect(root));
        Set(view, "swipeMenu", root.AddComponent<SwipeMenu>());
        Set(view, "categorySelect", tabs.AddComponent<UICategorySelect>());
        Set(view, "categoryLazyLoad", root.AddComponent<UILazyLoad>());
        return root;
    }

    /// <summary>A row: its name, a see-all button and the stories' container holding the inactive card template.</summary>
    static GameObject Row<T>(string name, float height, string episode = null) where T : Component
    {
        var row = Node(name, null, 1080, height);
        var view = row.AddComponent<T>();
        Set(view, "categoryName", Label("Name", row, "").GetComponent<Text>());
        Set(view, "seeAllButton", Label("SeeAll", row, "See all").AddComponent<Button>());
        var stories = Node("Stories", row, 1080, 0);
        var card = Node("Story", stories, 300, 400);
        card.AddComponent<Image>();
        card.AddComponent<Button>();
        Label("Name", card, "");
        if (episode != null) { Label(episode, card, ""); }
        card.SetActive(false);
        Set(view, "content", Rect(stories));
        Set(view, "storyTemplate", card);
        return row;
    }

    static GameObject Node(string name, GameObject parent, float width, float height)
    {
        var go = new GameObject(name);
        if (parent) { go.transform.SetParent(parent.transform, false); }
        Rect(go).sizeDelta = new Vector2(width, height);
        return go;
    }

    static GameObject Label(string name, GameObject parent, string text)
    {
        var go = Node(name, parent, 1080, 60);
        go.AddComponent<Text>().text = text;
        return go;
    }

    static RectTransform Rect(GameObject go) => (RectTransform)go.transform;

    /// <summary>Sets a [SerializeField] field, as the prefab asset holds it.</summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
}
