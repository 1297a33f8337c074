/*
 * Lazily wraps each Windows Forms screen in a ScreenInfo, one per enumeration step.
 */
using System.Collections.Generic;
using System.Windows.Forms;

public sealed partial class ScreenInfo
{
	public static IEnumerable<ScreenInfo> AllScreens()
	{
		foreach (Screen screen in Screen.AllScreens)
		{
			yield return new ScreenInfo(screen);
		}
	}
}
