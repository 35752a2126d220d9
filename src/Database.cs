public class Database
{
    /// <summary>
    /// Story languages; each name is the key of its flag image ("flag/NAME").
    /// </summary>
    public enum Language
    {
        th,
        en
    }
}
