namespace RoomCommand
{
    /// <summary>
    /// Marks a decoded story command; each command class carries its own data.
    /// </summary>
    public interface ICommand
    {
    }
}
