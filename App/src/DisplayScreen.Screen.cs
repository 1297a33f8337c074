using System.Windows.Forms;

public sealed partial class DisplayScreen
{
    private readonly Screen screen;

    /// <summary>
    /// Wraps one of the machine's screens.
    /// </summary>
    public DisplayScreen(Screen screen)
    {
        this.screen = screen;
    }
}
