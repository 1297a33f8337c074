/*
 * Lists the given schemes and lets the user pick one: clicking an item stores it in SelectedScheme
 * and closes the window, and the caller reads SelectedScheme afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OBMETRO.SmartcardSDK.Public.Models;

namespace App.Views
{
    /// <summary>
    /// Interaction logic for SchemeSelectionWindow.xaml
    /// </summary>
    public partial class SchemeSelectionWindow : Window
    {
        public SchemeSelectionWindow(Window owner, List<SchemeInfo> schemes)
        {
            // Errors while assigning the owner are swallowed, so the list still opens without an
            // owner.
            try { Owner = owner; } catch (Exception) { }
            InitializeComponent();
            schemeList.ItemsSource = schemes;
        }

        public SchemeInfo SelectedScheme { get; set; }

        private void SchemeItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each item's DataContext is its SchemeInfo; a click on anything whose DataContext is
            // not a SchemeInfo is ignored.
            var scheme = ((FrameworkElement)sender).DataContext as SchemeInfo;
            if (scheme != null)
            {
                SelectedScheme = scheme;
                Close();
            }
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        /// <summary>
        /// Closes without setting SelectedScheme, so it keeps whatever value it had, which is null
        /// unless the caller set it.
        /// </summary>
        private void SelectButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
