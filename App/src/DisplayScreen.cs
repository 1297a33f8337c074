/*
 * Lists each monitor that Windows Forms reports, wrapped in a DisplayScreen, as a sequence built
 * only when it is enumerated.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

public sealed partial class DisplayScreen
{
    public static IEnumerable<DisplayScreen> AllScreens
    {
        get
        {
            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                // Every enumeration creates new wrappers, so instances from separate passes are
                // distinct objects.
                yield return new DisplayScreen(screen);
            }
        }
    }
}
