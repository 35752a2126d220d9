/*
 * Defines containers for story listings and grouped categories, all filled through constructors.
 * StoryData and StoryWithSubCategoryData turn server strings into typed values: the update status
 * is upper-cased and parsed into an enum, and the timestamp goes through DateTime.Parse. StoryData
 * also reads flags by position from a numeric array and filters language names. The category types
 * wrap arrays of these stories. The two home types bundle banners, a continue row, keyed category
 * maps and favorites.
 */
using System;
using System.Collections.Generic;
using static Database;

public class CategoryContent
{
    public class StoryData
    {
        public int Id { get; }
        public string Thumbnail { get; }
        public string Name { get; }
        public string EpisodeName { get; }
        public string[] Authors { get; }
        public bool IsNew { get; }
        public bool IsHot { get; }
        public string Category { get; private set; }
        public bool HaveNewEpisode { get; }
        public bool IsLightNovel { get; }
        public Language[] Languages { get; }
        public StoryEpisodeUpdateStatus UpdateStatus { get; }
        public DateTime UpdateAt { get; }

        /// <summary>
        /// updateStatus, updateAt and storyStatuses must not be null. An unknown status throws
        /// ArgumentException and an unparsable date throws FormatException, so one bad record stops
        /// construction.
        /// </summary>
        public StoryData(int id, string thumbnail, string name, string[] authors, string updateStatus, string updateAt, uint[] storyStatuses, bool isLightNovel = false, string[] languages = null, string episode = "", string category = "")
        {
            Id = id;
            Thumbnail = thumbnail;
            Name = name;
            Authors = authors;
            Category = category;
            // Only values whose upper-cased form equals a member name will parse, because the
            // match after this step is case-sensitive.
            UpdateStatus = (StoryEpisodeUpdateStatus)Enum.Parse(typeof(StoryEpisodeUpdateStatus), updateStatus.ToUpper());
            // The date is parsed with the current culture, so the same string can give a different
            // date or fail under another locale.
            UpdateAt = DateTime.Parse(updateAt);
            EpisodeName = episode;
            // Flags are read by position, and any nonzero value counts as true. For example, {1,
            // 0} gives IsNew true, IsHot false, and HaveNewEpisode false because index 2 is
            // absent.
            IsNew = storyStatuses.Length > 0 && Convert.ToBoolean(storyStatuses[0]);
            IsHot = storyStatuses.Length > 1 && Convert.ToBoolean(storyStatuses[1]);
            HaveNewEpisode = storyStatuses.Length > 2 && Convert.ToBoolean(storyStatuses[2]);
            IsLightNovel = isLightNovel;

            // When no languages are given, Languages stays null rather than empty, so readers must
            // check for null.
            if (languages != null)
            {
                var langs = new List<Language>();
                foreach (var lang in languages)
                {
                    // Names that match no member are dropped silently, so the array may be shorter
                    // than the input or even empty. Numeric strings are accepted even when they
                    // are not defined members.
                    if (Enum.TryParse(lang, out Language language))
                    {
                        langs.Add(language);
                    }
                }
                Languages = langs.ToArray();
            }
        }

        /// <summary>
        /// Category is the only member that can change after construction.
        /// </summary>
        public void SetCategory (string category)
        {
            Category = category;
        }
    }

    /// <summary>
    /// Uses the same status and date parsing as StoryData, but holds sub-category names instead of
    /// flags, authors and languages.
    /// </summary>
    public class StoryWithSubCategoryData
    {
        public int Id { get; }
        public string Thumbnail { get; }
        public string Name { get; }
        public string[] SubCategories { get; }
        public StoryEpisodeUpdateStatus UpdateStatus { get; }
        public DateTime UpdateAt { get; }

        public StoryWithSubCategoryData(int id, string thumbnail, string name, string[] subCategories, string updateStatus, string updateAt)
        {
            Id = id;
            Thumbnail = thumbnail;
            Name = name;
            UpdateStatus = (StoryEpisodeUpdateStatus)Enum.Parse(typeof(StoryEpisodeUpdateStatus), updateStatus.ToUpper());
            UpdateAt = DateTime.Parse(updateAt);
            SubCategories = subCategories;
        }
    }

    public class ContinueCategoryData
    {
        public string Name { get; }
        public StoryData[] StoryData { get; }

        /// <summary>
        /// Arrays are kept by reference here and in the sibling types, so later changes to the
        /// caller's array show through.
        /// </summary>
        public ContinueCategoryData(string name, StoryData[] storyData)
        {
            Name = name;
            this.StoryData = storyData;
        }
    }

    public class CategoryData
    {
        public string Id { get; }
        public string Name { get; }
        public StoryData[] StoryData { get; }

        public CategoryData(string id, string name, StoryData[] storyData)
        {
            Id = id;
            Name = name;
            this.StoryData = storyData;
        }
    }

    public class CategoryWithSubCatData
    {
        public string Id { get; }
        public string Name { get; }
        public StoryWithSubCategoryData[] StoryData { get; }

        public CategoryWithSubCatData(string id, string name, StoryWithSubCategoryData[] storyData)
        {
            Id = id;
            Name = name;
            this.StoryData = storyData;
        }
    }

    public class HomeStoryCategoryData
    {
        public ContinueCategoryData continueStoryData { get; }
        public Dictionary<string, CategoryData> categoryData { get; } = new Dictionary<string, CategoryData>();
        public Dictionary<string, CategoryData> promoteCategoryData { get; } = new Dictionary<string, CategoryData>();
        public FavoriteCategoryData favoriteCategoryData { get; }
        public FavoriteCategoryData storyEndedCategoryData { get; }
        public List<HomeContent.BannerData> banners { get; } = new List<HomeContent.BannerData>();

        /// <summary>
        /// The constructor overwrites the property initializers, so a null argument leaves that
        /// member null despite the defaults.
        /// </summary>
        public HomeStoryCategoryData(List<HomeContent.BannerData> banners, ContinueCategoryData continueStoryData, Dictionary<string, CategoryData> categoryData, Dictionary<string, CategoryData> promoteCategoryData, FavoriteCategoryData favoriteCategoryData, FavoriteCategoryData storyEndedCategoryData)
        {
            this.banners = banners;
            this.continueStoryData = continueStoryData;
            this.categoryData = categoryData;
            this.promoteCategoryData = promoteCategoryData;
            this.favoriteCategoryData = favoriteCategoryData;
            this.storyEndedCategoryData = storyEndedCategoryData;
        }
    }

    /// <summary>
    /// Differs from HomeStoryCategoryData by using sub-category stories for the main map and by
    /// having no ended-story group.
    /// </summary>
    public class HomeStoryCategoryDataV2
    {
        public ContinueCategoryData continueStoryData { get; }
        public Dictionary<string, CategoryWithSubCatData> categoryData { get; } = new Dictionary<string, CategoryWithSubCatData>();
        public Dictionary<string, CategoryData> promoteCategoryData { get; } = new Dictionary<string, CategoryData>();
        public FavoriteCategoryData favoriteCategoryData { get; }
        public List<HomeContent.BannerData> banners { get; } = new List<HomeContent.BannerData>();

        public HomeStoryCategoryDataV2(List<HomeContent.BannerData> banners, ContinueCategoryData continueStoryData, Dictionary<string, CategoryWithSubCatData> categoryData, Dictionary<string, CategoryData> promoteCategoryData, FavoriteCategoryData favoriteCategoryData)
        {
            this.banners = banners;
            this.continueStoryData = continueStoryData;
            this.categoryData = categoryData;
            this.promoteCategoryData = promoteCategoryData;
            this.favoriteCategoryData = favoriteCategoryData;
        }
    }

    /// <summary>
    /// Has the same shape as CategoryData but is a distinct type, so the two cannot be swapped.
    /// </summary>
    public class FavoriteCategoryData
    {
        public string Id { get; }
        public string Name { get; }
        public StoryData[] StoryData { get; }

        public FavoriteCategoryData(string id, string name, StoryData[] storyData)
        {
            Id = id;
            Name = name;
            this.StoryData = storyData;
        }
    }

    /// <summary>
    /// Also shaped like CategoryData, but a distinct type.
    /// </summary>
    public class RecommendedNextStoryCategoryData
    {
        public string Id { get; }
        public string Name { get; }
        public StoryData[] StoryData { get; }

        public RecommendedNextStoryCategoryData(string id, string name, StoryData[] storyData)
        {
            Id = id;
            Name = name;
            StoryData = storyData;
        }
    }
}
