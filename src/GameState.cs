public class GameState
{
}
