using System;
using System.Diagnostics;
using System.Windows;

namespace App.Views
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            Owner = Application.Current.MainWindow;
            InitializeComponent();
        }

        /// <summary>
        /// The same window over the given owner, as the settings page opens it.
        /// </summary>
        public AboutWindow(Window owner)
        {
            Owner = owner;
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Link_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The link target is a Uri resource whose key comes from ResourceLookup.
                Process.Start(new ProcessStartInfo(((Uri)FindResource(ResourceLookup.GetString(-1382233334))).ToString()) { UseShellExecute = true });
            }
            finally
            {
                // The window closes even if the lookup or launch throws. The exception still
                // propagates.
                Close();
            }
        }
    }
}
