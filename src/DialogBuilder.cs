public class DialogBuilder
{
}
