public class GameState
{
    private CategoryContent.RecommendedNextStoryCategoryData recommendStory;

    /// <summary>
    /// Forgets the recommended next stories, so a new login shows none from an earlier session.
    /// </summary>
    public void ClearRecommendStory()
    {
        this.recommendStory = null;
    }

    // TEMP-I9 until issue 9's GameState members land
    public void ClearDailyLogin() { }
    public void SetMissionContainer(object missionContainer) { }
}
