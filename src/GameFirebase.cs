public static class GameFirebase
{
}
