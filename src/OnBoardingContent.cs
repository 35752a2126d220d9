/// <summary>
/// Groups onboarding data; SuggestStoryData is a record of a suggested story's id, image string,
/// synopsis and categories, each set once by its constructor.
/// </summary>
public class OnBoardingContent
{
    public class SuggestStoryData
    {
        public int StoryId { get; }
        
        public string Image { get; }
        
        public string Synopsis { get; }
        public string[] Categories { get; }
        
        public SuggestStoryData(int storyId, string image, string synopsis, string[] categories)
        {
            StoryId = storyId;
            Image = image;
            Synopsis = synopsis;
            Categories = categories;
        }
    }
}
