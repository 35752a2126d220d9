public static class Const
{
}
