using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One category page: its name, a see-all button and a grid of story cards. The cards are built
/// InitialCount at first, up to MinCount when asked, and the rest once lazy loading is ready and
/// the page's condition holds.
/// </summary>
public class UICategory : MonoBehaviour
{
    public struct StoryParam
    {
        public int Id;
        public string Name;
        public string[] Authors;
        public string Category;
        public Action<Action<Sprite>> LoadThumbnail;
        public Action Callback;
        public DateTime? StoryPassTimer;
        public Action<Action<StoryContent.StoryPassCooldownTimerData>> SubscribeOnStoryPassCooldownTimer;
        public Action<Action<StoryContent.StoryPassCooldownTimerData>> UnsubscribeOnStoryPassCooldownTimer;
        public StoryEpisodeUpdateStatus UpdateStatus;
        public DateTime UpdateAt;
        public bool IsNew;
        public bool HaveNewEpisode;
        public bool IsHot;
        public bool IsLightNovel;
        public Action<Action<Sprite>>[] LoadFlag;
    }

    public struct CategoryParam
    {
        public string CategoryName;
        public bool HideSeeAll;
        public Action SeeAll;
        public StoryParam[] StoryParams;
        public int UserId;
        public int InitialCount;
        public ScrollRect ScrollRect;
        public int Index;
        public Action<float> UpdateContentHeight;
        public Func<int, bool> CheckCondition;
    }

    const int MinCount = 9;

    [SerializeField] Text categoryName;
    [SerializeField] Button seeAllButton;
    [SerializeField] RectTransform content;
    [SerializeField] GameObject storyTemplate;
    [SerializeField] int columns = 3;

    CategoryParam param;
    int loadedCount;
    bool readyLazyLoad;

    public void Setup(CategoryParam param)
    {
        this.param = param;
        categoryName.text = param.CategoryName;
        seeAllButton.gameObject.SetActive(!param.HideSeeAll);
        seeAllButton.onClick.AddListener(() => param.SeeAll?.Invoke());
        LoadStoryTo(param.InitialCount);
    }

    public void LoadStoryToMinCount()
    {
        LoadStoryTo(MinCount);
    }

    public bool IsLoadedToMin()
    {
        return loadedCount >= Math.Min(MinCount, param.StoryParams.Length);
    }

    public void SetReadyLazyLoad()
    {
        readyLazyLoad = true;
    }

    void Update()
    {
        if (readyLazyLoad && loadedCount < param.StoryParams.Length && param.CheckCondition(param.Index))
        {
            LoadStoryTo(param.StoryParams.Length);
        }
    }

    void LoadStoryTo(int count)
    {
        count = Math.Min(count, param.StoryParams.Length);
        if (count <= loadedCount) { return; }
        for (; loadedCount < count; loadedCount++)
        {
            var story = param.StoryParams[loadedCount];
            NewStoryCard(storyTemplate, content, story.Id, story.Name, story.LoadThumbnail, story.Callback);
        }
        // The cards sit in a grid of `columns` per row, each row as tall as the card template.
        var rows = (loadedCount + columns - 1) / columns;
        content.sizeDelta = new Vector2(content.sizeDelta.x, rows * ((RectTransform)storyTemplate.transform).sizeDelta.y);
        param.UpdateContentHeight?.Invoke(GetContentHeight());
    }

    /// <summary>
    /// A card from the (inactive) template, named by the story: its "Name" text, its image
    /// loaded with the thumbnail, its button running the callback.
    /// </summary>
    internal static GameObject NewStoryCard(GameObject template, Transform parent, int id, string name,
                                            Action<Action<Sprite>> loadThumbnail, Action callback)
    {
        var card = Instantiate(template, parent);
        card.name = "Story" + id;
        card.SetActive(true);
        card.transform.Find("Name").GetComponent<Text>().text = name;
        var image = card.GetComponent<Image>();
        loadThumbnail?.Invoke(sprite => { if (image) { image.sprite = sprite; } });
        card.GetComponent<Button>().onClick.AddListener(() => callback?.Invoke());
        return card;
    }

    public RectTransform GetContent()
    {
        return content;
    }

    public float GetContentHeight()
    {
        return content.rect.height;
    }
}
