/// <summary>
/// A story's update state; each name is the upper-case status string the server sends.
/// </summary>
public enum StoryEpisodeUpdateStatus
{
    ONGOING,
    COMPLETED
}
