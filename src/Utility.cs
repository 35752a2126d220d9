public static class Utility
{
}
