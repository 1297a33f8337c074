using System;
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// Shown by the settings page when a setting that changes how cards are read was changed. It
    /// shows the station's reader name and version, the details support asks for, over its owner.
    /// </summary>
    public sealed class SupportDialog : Window
    {
        public SupportDialog(Window owner)
        {
            try { Owner = owner; } catch (Exception) { }
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;
            WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// Shows the dialog modally and returns once the user closed it.
        /// </summary>
        public bool? ShowSupportDetails()
        {
            var okButton = new Button() { Content = "OK", MinWidth = 75, IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 15, 0, 0) };
            okButton.Click += (s, e) => Close();
            var panel = new StackPanel() { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock() { Text = CalleTec.Model.ConfigSettings.ReaderName });
            panel.Children.Add(new TextBlock() { Text = CalleTec.Model.ConfigSettings.AppVersion });
            panel.Children.Add(okButton);
            Content = panel;
            return ShowDialog();
        }
    }
}
