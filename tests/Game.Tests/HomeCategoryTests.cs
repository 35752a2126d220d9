/*
 * Tests the home screen that HomeScreen.Build assembles from the HomePrefabs prefabs, filled with
 * CategoryContent story data. Story thumbnails load through a ResourceLoader from asset files
 * written for each test. The constructor writes the thumbnail assets, registers the prefabs and
 * builds the content. Every callback (page landed, story opened, see all) appends to log, and the
 * tests assert on that order. The helpers read rows and visible cards by child path, under the
 * pages parent that holds the category rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dml.AddressableAssets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The home content as the example joins it: its prefabs, CategoryContent data and ResourceLoader thumbnails.</summary>
public class HomeCategoryTests : EngineTest
{
    readonly ResourceLoader loader;
    readonly UICategoryContent content;
    readonly List<string> log = new List<string>();
    readonly Transform pages;

    public HomeCategoryTests()
    {
        // Only these three thumbnail keys exist as assets. Asset adds .txt to each file.
        foreach (var key in new[] { "default", "default_continue", "sun" }) { Asset("Addressables/story-thumbnail/" + key); }
        HomePrefabs.Register();
        loader = new ResourceLoader(new Addressables(), null, new Database());
        // Logs the page index it landed on and whether a drag caused it.
        content = HomeScreen.Build((index, dragged) => log.Add("landed " + index + " " + dragged));
        pages = content.GetComponentInChildren<UICategoryParent>().transform;
    }

    /// <summary>
    /// Each story loads its thumbnail through loader and logs "open" with its name when clicked.
    /// </summary>
    UICategoryContent.StoryParam[] Stories(int count) => HomeScreen.Stories(1, count)
        .Select(s => HomeScreen.Param(s, cb => loader.LoadStoryThumbnail(s.Thumbnail, cb), x => log.Add("open " + x.Name))).ToArray();

    UICategoryContent.CategoryParam Category(string name, int count) =>
        new UICategoryContent.CategoryParam { Name = name, StoryData = Stories(count), OnSeeAll = () => log.Add("see all " + name) };

    static Transform Child(Transform t, string path) => path.Split('/').Aggregate(t, (at, n) => at.Find(n));
    static string Text(Transform t, string path) => Child(t, path).GetComponent<Text>().text;
    /// <summary>
    /// Only active cards count, so cards that are not yet loaded or hidden are left out.
    /// </summary>
    static string[] Cards(Transform row) => Child(row, "Stories").Cast<Transform>().Where(c => c.gameObject.activeSelf).Select(c => Text(c, "Name")).ToArray();
    /// <summary>
    /// Only children with UICategory count as rows, which leaves the placeholder out.
    /// </summary>
    string[] Rows() => pages.Cast<Transform>().Where(t => t.GetComponent<UICategory>()).Select(t => Text(t, "Name")).ToArray();
    float PagerHeight() => content.GetComponentInChildren<LayoutElement>().preferredHeight;

    /// <summary>The continue row (and a frame, so the placeholder is gone), then the categories, all built.</summary>
    void BuildHome(params UICategoryContent.CategoryParam[] categories)
    {
        content.SetupContinueCategoryContent(1, new UICategoryContent.ContinueCategoryParam
        {
            Name = "Continue",
            StoryData = Stories(2),
            OnSeeAll = () => log.Add("see all continue")
        });
        // The frame between the continue row and the categories lets the placeholder go first.
        EngineHost.Frame();
        content.SetupCagetoryContent(1, categories);
    }

    [Fact]
    public void ContinueRowIsBuiltOnceFirstAndThePlaceholderGoes()
    {
        // An empty continue row leaves the placeholder in place.
        content.SetupContinueCategoryContent(1, new UICategoryContent.ContinueCategoryParam { Name = "Empty", StoryData = new UICategoryContent.StoryParam[0] });
        EngineHost.Frame();
        Assert.NotNull(EngineHost.Find("Placeholder"));
        BuildHome();
        // The second setup is ignored: the row keeps its name "Continue" and its two stories.
        content.SetupContinueCategoryContent(1, new UICategoryContent.ContinueCategoryParam { Name = "Again", StoryData = Stories(3) });
        EngineHost.Run(0.1f);
        var row = Assert.Single(EngineHost.FindAll("ContinueCategory(Clone)")).transform;
        Assert.Equal(0, row.GetSiblingIndex());
        Assert.Equal("Continue", Text(row, "Name"));
        Assert.Equal(new[] { "Story 1", "Story 2" }, Cards(row));
        Assert.Equal("Episode 3", Text(row, "Stories/Story2/Episode"));
        Assert.Null(EngineHost.Find("Placeholder"));
        EngineHost.Click("Story2");
        EngineHost.Click("ContinueCategory(Clone)/SeeAll");
        Assert.Equal(new[] { "open Story 2", "see all continue" }, log);
    }

    [Fact]
    public void CategoriesAreBuiltInOrderInBatchesOfFiveWithTheirStories()
    {
        var names = new[] { "A", "B", "C", "D", "E", "F", "Empty" };
        // "A" gets 12 stories and "Empty" gets none; the rest get 2 each.
        BuildHome(names.Select((n, i) => Category(n, n == "Empty" ? 0 : i == 0 ? 12 : 2)).ToArray());
        // Rows are built in batches of five per frame, so there are none before the first frame.
        Assert.Empty(Rows());
        EngineHost.Frame();
        Assert.Equal(names.Take(5), Rows());
        EngineHost.Run(0.1f);
        Assert.Equal(names, Rows());

        var first = pages.GetChild(0);
        // Of A's 12 stories, 9 cards show. B has no cards until LoadStoryToMin(1) loads them.
        Assert.Equal(9, Cards(first).Length);
        Assert.Empty(Cards(pages.GetChild(1)));
        Assert.Equal("sun", Child(first, "Stories/Story1").GetComponent<Image>().sprite.name);
        // Story 2 has no thumbnail asset of its own and shows the "default" sprite.
        Assert.Equal("default", Child(first, "Stories/Story2").GetComponent<Image>().sprite.name);
        content.LoadStoryToMin(1);
        Assert.Equal(new[] { "Story 1", "Story 2" }, Cards(pages.GetChild(1)));

        // The category with no stories hides its SeeAll button.
        Assert.False(Child(pages.GetChild(6), "SeeAll").gameObject.activeSelf);
        EngineHost.Click("Stories/Story3");
        EngineHost.Click("Category(Clone)/SeeAll");
        Assert.Equal(new[] { "open Story 3", "see all A" }, log);
    }

    [Fact]
    public void PagerMovesOnePageADragAndScrollToIndexGoesStraightThere()
    {
        BuildHome(Category("A", 2), Category("B", 2), Category("C", 2));
        EngineHost.Run(0.1f);
        // A 200 px leftward drag lands on page 1 by drag. SelectCategoryByIndex then lands on 2
        // with dragged false, and page 2 gets its cards.
        EngineHost.Drag("Pager", 600, 400);
        EngineHost.Run(0.3f);
        content.SelectCategoryByIndex(2);
        EngineHost.Run(0.3f);
        Assert.Equal(new[] { "landed 1 True", "landed 2 False" }, log);
        Assert.Equal(2, Cards(pages.GetChild(2)).Length);
    }

    [Fact]
    public void PagerNeedsTenPercentOfTheRootWidthAndClampsAtBothEnds()
    {
        BuildHome(Category("A", 2), Category("B", 2));
        EngineHost.Run(0.1f);
        // Each drag is followed by 0.3 s so the snap can finish and log where it landed.
        foreach (var (from, to) in new[] { (600f, 493f), (600f, 492f), (400f, 700f), (400f, 700f), (700f, 100f), (700f, 100f) })
        {
            EngineHost.Drag("Pager", from, to);
            EngineHost.Run(0.3f);
        }
        // 107 px of a 1080 px root snaps back; 108 px moves on; right goes back, left goes on, clamped.
        Assert.Equal(new[] { 0, 1, 0, 0, 1, 1 }.Select(i => "landed " + i + " True"), log);
    }

    [Fact]
    public void PagerHeightFollowsTheSelectedPageButNotBelowTheRoot()
    {
        BuildHome(Category("Tall", 30), Category("Short", 2));
        EngineHost.Run(0.1f);
        // StartLazyLoad runs before the measurement, so the height is that of the page after lazy
        // loading.
        content.StartLazyLoad();
        EngineHost.Run(0.1f);
        // 10 rows of 400 px, plus 60, the 100 px tab bar and the 500 px continue row as padding.
        Assert.Equal(4660f, PagerHeight());
        content.SelectCategoryByIndex(1);
        EngineHost.Run(0.3f);
        // The short page falls below the root height, so both the layout height and the pager rect
        // are held at 1920.
        Assert.Equal(1920f, PagerHeight());
        Assert.Equal(1920f, ((RectTransform)EngineHost.Find("Pager").transform).sizeDelta.y);
    }

    [Fact]
    public void ProfileAndRecommendedRowsGoUnderTheGivenParentAndClearAllKeepsThePlaceholder()
    {
        var shelf = new GameObject("Shelf").transform;
        content.SetupProfileStoryCagetoryContent(new UICategoryContent.FavoriteCategoryParam { Name = "Favorites", StoryData = Stories(2) }, shelf);
        // A recommended row with no stories adds nothing. Rows given a parent go under it, with
        // SeeAll hidden.
        content.SetupRecommendedNextStoryCagetoryContent(new UICategoryContent.RecommendedNextStoryParam { Name = "None", StoryData = new UICategoryContent.StoryParam[0] }, shelf);
        content.SetupRecommendedNextStoryCagetoryContent(new UICategoryContent.RecommendedNextStoryParam { Name = "Next", StoryData = Stories(1) }, shelf);
        Assert.Equal(new[] { "Favorites", "Next" }, shelf.Cast<Transform>().Select(t => Text(t, "Name")));
        Assert.All(shelf.Cast<Transform>(), t => Assert.False(Child(t, "SeeAll").gameObject.activeSelf));

        content.SetupProfileStoryCagetoryContent(new UICategoryContent.FavoriteCategoryParam { Name = "Mine", StoryData = Stories(1) });
        new GameObject("Tab").transform.SetParent(content.GetCategorySelect().transform);
        content.ClearAllCategory();
        // The rows are gone at once and only the placeholder stays. The tab is only removed after
        // the next frame, and the rows on the shelf stay.
        Assert.Equal(new[] { "Placeholder" }, pages.Cast<Transform>().Select(t => t.name));
        EngineHost.Frame();
        Assert.Equal(0, content.GetCategorySelect().transform.childCount);
        Assert.Equal(2, shelf.childCount);
    }

    [Fact]
    public void StoryDataReadsTheServerFieldsAndFailsOnAnUnknownStatus()
    {
        var story = new CategoryContent.StoryData(1, "t", "N", new[] { "a" }, "completed", "2024-05-01T10:00:00",
            new uint[] { 1, 0, 1 }, true, new[] { "en", "xx", "th" });
        Assert.Equal(StoryEpisodeUpdateStatus.COMPLETED, story.UpdateStatus);
        Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0), story.UpdateAt);
        Assert.Equal((true, false, true), (story.IsNew, story.IsHot, story.HaveNewEpisode));
        Assert.Equal(new[] { Database.Language.en, Database.Language.th }, story.Languages);
        // The status is matched whatever its case. Flags missing from a short array read as false.
        var shortFlags = new CategoryContent.StoryData(2, "t", "N", null, "Ongoing", "2024-05-01", new uint[] { 0, 1 });
        Assert.Equal((false, true, false, StoryEpisodeUpdateStatus.ONGOING), (shortFlags.IsNew, shortFlags.IsHot, shortFlags.HaveNewEpisode, shortFlags.UpdateStatus));
        // A status that is not known throws ArgumentException.
        Assert.Throws<ArgumentException>(() => new CategoryContent.StoryData(3, "t", "N", null, "paused", "2024-05-01", new uint[0]));
    }
}
