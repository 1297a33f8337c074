using System.Windows.Forms;

public sealed partial class ScreenInfo
{
    private readonly Screen screen;

    /// <summary>
    /// Wraps one of the machine's screens.
    /// </summary>
    public ScreenInfo(Screen screen)
    {
        this.screen = screen;
    }
}
