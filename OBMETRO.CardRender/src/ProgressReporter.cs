/*
 * Passes a progress message to an optional callback. Nothing is sent when the message is null or
 * empty, or when the callback is null.
 */
using OBMETRO.CardRender;

internal sealed class ProgressReporter
{
    public ProgressReporter()
    {

    }

    public static void Report(RenderEvents callback, string message)
    {
        if (string.IsNullOrEmpty(message))
        {
            return;
        }

        if (callback != null)
        {
            callback(message);
        }
    }
}
