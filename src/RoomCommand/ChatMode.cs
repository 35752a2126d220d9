namespace RoomCommand
{
    /// <summary>
    /// How a chat room shows its messages; the story's chat_mode value names it.
    /// </summary>
    public enum ChatMode
    {
        regular
    }
}
