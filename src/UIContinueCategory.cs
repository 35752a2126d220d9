/*
 * Builds the row in one pass. Each story becomes a card through UICategory.NewStoryCard, which
 * sets the card's name, thumbnail and click callback. This class then writes the episode title
 * into the card's "Episode" child.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The continue-reading row: its name, a card per story with the episode to go on with, and a
/// see-all button.
/// </summary>
public class UIContinueCategory : MonoBehaviour
{
    public struct StoryParam
    {
        public int Id;
        public string Name;
        public string EpisodeTitle;
        public Action<Action<Sprite>> LoadThumbnail;
        public Action Callback;
        public StoryEpisodeUpdateStatus UpdateStatus;
        public DateTime UpdateAt;
        public bool IsNewStory;
        public bool HaveNewEpisode;
        public bool IsHot;
    }

    public struct CategoryParam
    {
        public string CategoryName;
        public StoryParam[] StoryParams;
        public Action SeeAll;
    }

    [SerializeField] Text categoryName;
    [SerializeField] Button seeAllButton;
    [SerializeField] Transform content;
    [SerializeField] GameObject storyTemplate;

    /// <summary>
    /// Each call appends cards and adds another see-all listener, and nothing from an earlier call
    /// is removed.
    /// </summary>
    public void Setup(int userId, CategoryParam param)
    {
        categoryName.text = param.CategoryName;
        seeAllButton.onClick.AddListener(() => param.SeeAll?.Invoke());
        foreach (var story in param.StoryParams)
        {
            var card = UICategory.NewStoryCard(storyTemplate, content, story.Id, story.Name, story.LoadThumbnail, story.Callback);
            // The template needs an "Episode" child holding a Text, or this line throws.
            card.transform.Find("Episode").GetComponent<Text>().text = story.EpisodeTitle;
        }
    }
}
