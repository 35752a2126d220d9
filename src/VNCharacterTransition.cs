/// <summary>
/// Set by the scene while a character is moving in or out of its slot; while skipping, the novel
/// player holds the next command until it clears.
/// </summary>
public static class VNCharacterTransition
{
    public static bool isTransitioning { get; set; }
}
