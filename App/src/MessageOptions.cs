/// <summary>
/// A message a page or the card scan manager hands to the host window. A message without
/// <see cref="IsDialog"/> is a busy message that stays up until the host's close action runs; a
/// dialog message waits for the user.
/// </summary>
public sealed class MessageOptions
{
    public MessageOptions(string message)
        : this(message, null, false)
    {
    }

    public MessageOptions(string message, string title, bool isDialog)
        : this(message, title, isDialog, false, null, null, isDialog ? NotificationTypes.NotificationLevel.Error : NotificationTypes.NotificationLevel.Loading)
    {
    }

    public MessageOptions(string message, string title, bool isDialog, bool showLogMessageButton,
        string iconPath, string cardIconPath, NotificationTypes.NotificationLevel level)
    {
        Message = message;
        Title = title;
        IsDialog = isDialog;
        ShowLogMessageButton = showLogMessageButton;
        IconPath = iconPath;
        CardIconPath = cardIconPath;
        Level = level;
    }

    public string Message { get; }

    public string Title { get; }

    public bool IsDialog { get; }

    public bool ShowLogMessageButton { get; }

    public string IconPath { get; }

    public string CardIconPath { get; }

    public NotificationTypes.NotificationLevel Level { get; }
}
