/*
 * Asks a yes or no question whose text depends on the ConfirmationMode and reports the answer
 * through DialogResult: true for Yes, false for No or the close button. Checking the
 * don't-ask-again box before pressing Yes stores a setting for that mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CalleTec.Data;

namespace App.Views
{
    /// <summary>
    /// Interaction logic for ConfirmDialog.xaml
    /// </summary>
    public partial class ConfirmDialog : Window
    {
        ConfirmationMode _modeType;

        public ConfirmDialog(ConfirmationMode modeType)
        {
            // Any exception while assigning the main window as owner is swallowed, so the dialog
            // still opens without an owner.
            try { Owner = Application.Current.MainWindow; } catch (Exception) { }
            InitializeComponent();
            _modeType = modeType;
            switch (_modeType)
            {
                case ConfirmationMode.RenewCard:
                    messageText.Text = UiStrings.RenewCardConfirmation();
                    break;
                case ConfirmationMode.DigitalCertificate:
                    messageText.Text = UiStrings.DigitalCertificateConfirmation();
                    break;
                // Other modes keep the message text defined in the XAML.
                default:
                    break;
            }
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, and only an explicit true stores the setting.
            if (dontAskAgain.IsChecked != null && dontAskAgain.IsChecked.Value)
            {
                switch (_modeType)
                {
                    // RenewCard sets DontShowExportConfirmation and DigitalCertificate sets
                    // DontShowSaveConfirmation; other modes store nothing.
                    case ConfirmationMode.RenewCard:
                        CalleTec.Model.ConfigSettings.DontShowExportConfirmation = true;
                        break;
                    case ConfirmationMode.DigitalCertificate:
                        CalleTec.Model.ConfigSettings.DontShowSaveConfirmation = true;
                        break;
                }
            }
            // Setting DialogResult requires the window to have been opened with ShowDialog.
            DialogResult = true;
            Close();
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
