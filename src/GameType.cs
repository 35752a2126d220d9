/// <summary>
/// Kinds of things the game counts. The currencies start at 1: a page shift of (value - 1) picks
/// each currency's icon page.
/// </summary>
public static class GameType
{
    public enum CurrencyType
    {
        Diamond = 1,
        Ticket = 2,
    }
}
