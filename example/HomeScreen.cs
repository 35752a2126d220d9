using System;
using System.Linq;
using Dml.AddressableAssets;
using UnityEngine;
using Story = CategoryContent.StoryData;

/// <summary>
/// `screen home`: the home content (the missing home scene's part): a continue row and three
/// categories from CategoryContent data, thumbnails through ResourceLoader over the example's
/// catalog; a clicked story prints which story would open.
/// </summary>
public static class HomeScreen
{
    public static int Run()
    {
        Prefabs.RegisterAll();
        var loader = new ResourceLoader(new Addressables(), null, new Database());
        Action<Story> open = s => Console.WriteLine("open story " + s.Id + ": " + s.Name);
        var content = Build((index, dragged) => Console.WriteLine("category " + index + (dragged ? " (drag)" : "")));
        content.SetupContinueCategoryContent(1, new UICategoryContent.ContinueCategoryParam
        {
            Name = "Continue reading",
            StoryData = Stories(1, 2).Select(s => Param(s, cb => loader.LoadContinueStoryThumbnail(s.Thumbnail, cb), open)).ToArray(),
            OnSeeAll = () => Console.WriteLine("see all: continue reading")
        });
        // The home data comes in a later frame than the continue row, so the placeholder page is gone.
        EngineHost.Frame();
        content.SetupCagetoryContent(1, new[] { ("Romance", 10), ("Fantasy", 3), ("Horror", 2) }.Select((c, i) => new UICategoryContent.CategoryParam
        {
            Name = c.Item1,
            StoryData = Stories(i * 10 + 3, c.Item2).Select(s => Param(s, cb => loader.LoadStoryThumbnail(s.Thumbnail, cb), open)).ToArray(),
            OnSeeAll = () => Console.WriteLine("see all: " + c.Item1)
        }).ToArray());
        EngineHost.Run(0.1f);
        content.StartLazyLoad();
        Host.Loop();
        return 0;
    }

    /// <summary>The category content from its prefab, set up with the pager's index-changed callback.</summary>
    public static UICategoryContent Build(Action<int, bool> onIndexChanged)
    {
        var content = UnityEngine.Object.Instantiate(EngineHost.GetPrefab(HomePrefabs.Content)).GetComponent<UICategoryContent>();
        content.Setup(new UICategoryContent.SetupParam { OnCategoryIndexChanged = onIndexChanged });
        return content;
    }

    /// <summary>count sample stories from id on, as the server sends them; every fourth thumbnail is missing.</summary>
    public static Story[] Stories(int id, int count) =>
        Enumerable.Range(id, count).Select(i => new Story(i, new[] { "moon", "sun", "star", "lost" }[i % 4], "Story " + i, new[] { "Author" },
            "ongoing", "2024-05-01", new uint[] { 0, 1, 0 }, false, new[] { "th", "en" }, "Episode " + (i % 3 + 1))).ToArray();

    public static UICategoryContent.StoryParam Param(Story s, Action<Action<Sprite>> loadThumbnail, Action<Story> open) => new UICategoryContent.StoryParam
    {
        Id = s.Id,
        Name = s.Name,
        EpisodeName = s.EpisodeName,
        Authors = s.Authors,
        Category = s.Category,
        UpdateStatus = s.UpdateStatus,
        IsNew = s.IsNew,
        HaveNewEpisode = s.HaveNewEpisode,
        IsHot = s.IsHot,
        IsLightNovel = s.IsLightNovel,
        UpdateAt = s.UpdateAt,
        LoadThumbnail = loadThumbnail,
        Callback = () => open?.Invoke(s)
    };
}
