/// <summary>The player's daily login record, kept by the game state and handed to the views that show it.</summary>
public class DailyLogin
{
}
