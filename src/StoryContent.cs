/// <summary>
/// Declares only an empty nested class, the type UICategory's cooldown-timer callbacks take.
/// </summary>
public class StoryContent
{
    public class StoryPassCooldownTimerData
    {
    }
}
