public class Database
{
}
