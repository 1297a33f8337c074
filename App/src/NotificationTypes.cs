/// <summary>
/// Holds the level a message is shown at.
/// </summary>
public static class NotificationTypes
{
    /// <summary>
    /// How a message window or dialog presents its message.
    /// </summary>
    public enum NotificationLevel
    {
        Info,
        Error,
        Loading
    }
}
