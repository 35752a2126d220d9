/// <summary>
/// One mission: what it asks (Action tells where its button leads), its progress and its reward. For a
/// time mission, Progression.Progress is the milliseconds left.
/// </summary>
public class Mission
{
    public enum MissionAction
    {
        None,
        Story,
        Shop
    }

    public struct MissionReward
    {
        public int Id;
        public int Quantity;
    }

    public struct MissionProgression
    {
        public long Progress;
        public long Max;
    }

    public int Id;
    public string Description;
    public bool IsTimeProgress;
    public MissionReward[] Reward;
    public MissionAction Action;
    public MissionProgression Progression;
    public bool Received;
}
