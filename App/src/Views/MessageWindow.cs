using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace App.Views
{
    /// <summary>
    /// A borderless message over its owner, shown with Show() while work runs and closed by the
    /// caller. A Loading message carries a running progress bar; an Error message is drawn in red.
    /// </summary>
    public sealed class MessageWindow : Window
    {
        public MessageWindow(Window owner, string message, NotificationTypes.NotificationLevel level, string iconPath, string cardIconPath)
        {
            try { Owner = owner; } catch (Exception) { }
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;
            WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;

            var panel = new StackPanel() { Margin = new Thickness(20) };
            AddImage(panel, iconPath);
            AddImage(panel, cardIconPath);
            panel.Children.Add(new TextBlock()
            {
                Text = message,
                TextWrapping = TextWrapping.Wrap,
                MaxWidth = 400,
                Foreground = level == NotificationTypes.NotificationLevel.Error ? Brushes.Firebrick : Brushes.Black
            });
            if (level == NotificationTypes.NotificationLevel.Loading)
            {
                panel.Children.Add(new ProgressBar() { IsIndeterminate = true, Height = 6, Margin = new Thickness(0, 10, 0, 0) });
            }
            Content = panel;
        }

        /// <summary>
        /// A null or empty path adds nothing.
        /// </summary>
        private static void AddImage(Panel panel, string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                panel.Children.Add(new Image() { Source = new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute)), MaxHeight = 64, Margin = new Thickness(0, 0, 0, 10) });
            }
        }
    }
}
