/*
 * Binds the settings page's controls to the static ConfigSettings store and to a
 * SettingsPageViewModel taken from DataContext. Dismiss reloads controls from ConfigSettings and
 * sets the static settingsLoaded flag; until then WriteSettings is a no-op, so control events
 * during the first load cannot write values back. Tab and list handlers switch the view model's
 * active tab and keep at most one of scheme or integration selected. Long-running actions show
 * BusyOverlay and report progress through the host-supplied message and close actions, which must
 * be set before those handlers run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using OBMETRO.SmartcardSDK.Public;
using OBMETRO.SmartcardSDK.Public.Models;
using CalleTec.Model;
using CalleTec.Services.Utils;
using CalleTec.ViewModels.Windows;

namespace App.Views
{
    /// <summary>
    /// Interaction logic for SettingsPage.xaml
    /// </summary>
    public sealed partial class SettingsPage : UserControl, IDismissable
    {
        /// <summary>
        /// Supplied by the host through SetMessageAction; RefreshSchemesButton_Click and
        /// RestartReaderButton_Click invoke it without a null check, so it must be set before those
        /// buttons are used.
        /// </summary>
        private RecordEventHandler messageAction;
        /// <summary>
        /// Supplied through SetCloseAction and invoked in the finally blocks of the refresh and
        /// restart handlers, so it must be set before they run.
        /// </summary>
        private SimpleNotifier closeAction;

        /// <summary>
        /// The QR scanner's install path
        /// </summary>
        private string qrScannerPath;

        /// <summary>
        /// Static, so it is shared by every SettingsPage instance. It becomes true on the first
        /// Dismiss and is never reset, which makes later Dismiss calls load settings with writes
        /// already enabled.
        /// </summary>
        static bool settingsLoaded = false;
        /// <summary>
        /// Static and shared by all instances; UpdateReaders hands this same list to the view model
        /// and searches it for the Never entry as the default.
        /// </summary>
        static List<RetentionOption> retentionOptions = new List<RetentionOption>()
        {
            new RetentionOption() {Description = UiStrings.aat(), RetentionPeriod = RetentionOption.Period.Never},
            new RetentionOption() {Description = UiStrings.azy(), RetentionPeriod = RetentionOption.Period.Weekly},
            new RetentionOption() {Description = UiStrings.le(), RetentionPeriod = RetentionOption.Period.Monthly},
            new RetentionOption() {Description = UiStrings.ld(), RetentionPeriod = RetentionOption.Period.OnStartup},
            new RetentionOption() {Description = UiStrings.lc(), RetentionPeriod = RetentionOption.Period.Daily},
        };
        public RecordEventHandler GetMessageAction()
        {
            return messageAction;
        }

        public void SetMessageAction(RecordEventHandler action)
        {
            messageAction = action;
        }

        public SimpleNotifier GetCloseAction()
        {
            return closeAction;
        }

        public void SetCloseAction(SimpleNotifier action)
        {
            closeAction = action;
        }


        public SettingsPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Casts DataContext on every call, so the page only works once a SettingsPageViewModel has
        /// been assigned; any other DataContext type throws InvalidCastException.
        /// </summary>
        private SettingsPageViewModel GetViewModel()
        {
            return (SettingsPageViewModel) DataContext;
        }

        /// <summary>
        /// Resets the page to the Cards tab and reloads every control from ConfigSettings, so edits
        /// not yet written are discarded. The remove button is shown only when the loaded scanner
        /// path is non-blank. settingsLoaded is set after LoadSettings, so on the first call any
        /// WriteSettings triggered while controls are filled returns without writing.
        /// </summary>
        public void Dismiss()
        {
            GetViewModel().ActiveTab = SettingsPageViewModel.SettingsTab.Cards;
            LoadSettings();

            if (string.IsNullOrWhiteSpace(qrScannerPath))
            {
                RemoveQrScannerButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                RemoveQrScannerButton.Visibility = Visibility.Visible;
            }

            settingsLoaded = true;
        }

        private void CardsTab_MouseDown(object sender, MouseButtonEventArgs e)
        {
            GetViewModel().ActiveTab = SettingsPageViewModel.SettingsTab.Cards;
            GetViewModel().SelectedIntegration = null;
            GetViewModel().SelectedScheme = null;
        }
        
        /// <summary>
        /// Unlike the other tab handlers, this one leaves the scheme and integration selection
        /// alone and instead awaits the view model's Init.
        /// </summary>
        private async void SmartcardsTab_MouseDown(object sender, MouseButtonEventArgs e)
        {
            GetViewModel().ActiveTab = SettingsPageViewModel.SettingsTab.Smartcards;
            await GetViewModel().Init();
        }

        private void AdvancedTab_MouseDown(object sender, MouseButtonEventArgs e)
        {
            GetViewModel().ActiveTab = SettingsPageViewModel.SettingsTab.Advanced;
            GetViewModel().SelectedIntegration = null;
            GetViewModel().SelectedScheme = null;
        }

        private void AboutTab_MouseDown(object sender, MouseButtonEventArgs e)
        {
            GetViewModel().ActiveTab = SettingsPageViewModel.SettingsTab.About;
            GetViewModel().SelectedIntegration = null;
            GetViewModel().SelectedScheme = null;

            // The notice text is hidden only when AboutLink points at one fixed address; for any
            // other URI its visibility is left unchanged.
            if (AboutLink.NavigateUri.ToString() == "http://www.priverioapp.com/wp-content/uploads/2018/11/Priverio-Software-and-Hardware.pdf")
            {
                AboutNoticeText.Visibility = Visibility.Collapsed;
            }
        }

        private void AddQrScannerButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowBusy();
                var scannerPicker = new QrScannerPickerDialog();

                scannerPicker.ShowDialog();

                // The picked path is stored only when GetPickedScanner() returns non-null. It is
                // persisted straight to ConfigSettings, so it does not depend on settingsLoaded.
                if (scannerPicker.GetPickedScanner() != null)
                {
                    qrScannerPath = scannerPicker.GetPickedScannerPath();
                    ConfigSettings.ConfiguredQRScannerPath = qrScannerPath;
                    RemoveQrScannerButton.Visibility = Visibility.Visible;
                    // Adds a QR entry only if none exists yet, so picking a scanner twice does not
                    // create duplicate rows.
                    var hasQrReader = GetViewModel().QRCardReaders.Exists(i => i.ReaderType == CardReaderType.Qr);
                    if (!hasQrReader)
                    {
                        var qrCardReaders = GetViewModel().QRCardReaders;
                        qrCardReaders.Add(new CardReader()
                        {
                            Name = UiStrings.sa(),
                            Status = string.Empty,
                            ReaderType = CardReaderType.Qr
                        });
                        // The same list is assigned back to the property after being changed in
                        // place.
                        GetViewModel().QRCardReaders = qrCardReaders;
                    }
                    // List changes raise no collection notifications, so Items.Refresh makes the
                    // list control re-read its items.
                    QrReadersList.Items.Refresh();
                }
            }
            finally
            {
                HideBusy();
            }
        }

        private void RemoveQrScannerButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowBusy();
                var messageBox = new global::ConfirmDialog(UiStrings.il1I1iiliIll, UiStrings.we(), true);
                var confirmUninstall = messageBox.ShowDialog();
                // ShowDialog returns a nullable bool; a closed dialog (null) and an explicit false
                // both leave the scanner configured.
                if (confirmUninstall != null && confirmUninstall.Value)
                {
                    qrScannerPath = string.Empty;
                    RemoveQrScannerButton.Visibility = Visibility.Collapsed;
                    var qrCardReaders = GetViewModel().QRCardReaders;
                    // Removes every QR-type reader, not only the first.
                    qrCardReaders.RemoveAll(i => i.ReaderType == CardReaderType.Qr);
                    GetViewModel().QRCardReaders = qrCardReaders;
                    // Persists the empty path, but only once settingsLoaded is true; before that,
                    // qrScannerPath is cleared only in memory.
                    WriteSettings();
                    QrReadersList.Items.Refresh();
                }
            }
            finally
            {
                HideBusy();
            }
        }

        /// <summary>
        /// Some checkboxes are inverted relative to their settings: NfcOfflineCheckBox is checked
        /// when NFC offline mode is disabled, and SkipWelcomeCheckBox is checked when the welcome
        /// screen is not skipped. WriteSettings applies the reverse mapping.
        /// </summary>
        private void LoadSettings()
        {
            NfcOfflineCheckBox.IsChecked = !ConfigSettings.NFCOfflineModeEnabled;
            QrOfflineCheckBox.IsChecked = ConfigSettings.QROfflineModeEnabled;
            qrScannerPath = ConfigSettings.ConfiguredQRScannerPath;
            ReaderNameBox.Text = ConfigSettings.ReaderName;
            SkipWelcomeCheckBox.IsChecked = !ConfigSettings.SkipWelcome;
            ShowScanAnotherCheckBox.IsChecked = ConfigSettings.ShowScanAnotherCard;
            LoggingPathBox.Text = ConfigSettings.LoggingPath;
            LoggingCheckBox.IsChecked = ConfigSettings.LoggingEnabled;
            LoggingPathBox.IsEnabled = ConfigSettings.LoggingEnabled;
            BrowseLoggingPathButton.IsEnabled = ConfigSettings.LoggingEnabled;
        }

        /// <summary>
        /// Copies control values into ConfigSettings. An unchecked or null NfcOfflineCheckBox
        /// stores NFCOfflineModeEnabled as true, and a checked one stores false; SkipWelcome
        /// follows the same rule. A blank reader name leaves the stored ReaderName as it is. The
        /// support dialog opens only when the snapshot taken before the writes differs from the one
        /// taken after. Logging settings are written after that comparison, so changing them alone
        /// never opens the dialog.
        /// </summary>
        private void WriteSettings()
        {
            if (settingsLoaded == true)
            {
                Logger.WriteLog("Settings-WriteSettings");
                try
                {
                    var settingsBefore = GetSettingsSnapshot();
                    ConfigSettings.NFCOfflineModeEnabled = !NfcOfflineCheckBox.IsChecked.HasValue || !NfcOfflineCheckBox.IsChecked.Value;
                    ConfigSettings.QROfflineModeEnabled = QrOfflineCheckBox.IsChecked.HasValue && QrOfflineCheckBox.IsChecked.Value;
                    ConfigSettings.ConfiguredQRScannerPath = qrScannerPath;
                    if (!string.IsNullOrWhiteSpace(ReaderNameBox.Text))
                    {
                        ConfigSettings.ReaderName = ReaderNameBox.Text;
                    }
                    ConfigSettings.SkipWelcome = !SkipWelcomeCheckBox.IsChecked.HasValue || !SkipWelcomeCheckBox.IsChecked.Value;
                    ConfigSettings.ShowScanAnotherCard = ShowScanAnotherCheckBox.IsChecked.HasValue && ShowScanAnotherCheckBox.IsChecked.Value;
                    if (!settingsBefore.Equals(GetSettingsSnapshot()))
                    {
                        Dispatcher.Invoke(ShowSupportDialog);
                    }
                    ConfigSettings.LoggingEnabled = LoggingCheckBox.IsChecked.HasValue && LoggingCheckBox.IsChecked.Value;
                    ConfigSettings.LoggingPath = LoggingPathBox.Text;
                    LoggingPathBox.IsEnabled = ConfigSettings.LoggingEnabled;
                    BrowseLoggingPathButton.IsEnabled = ConfigSettings.LoggingEnabled;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Joins the compared settings into one string, so Equals is a plain string comparison.
        /// SwipeRetention and ConfiguredQRScanner are part of it, but WriteSettings does not write
        /// them.
        /// </summary>
        private string GetSettingsSnapshot()
        {
            return $"{ConfigSettings.NFCOfflineModeEnabled}-{ConfigSettings.QROfflineModeEnabled}-" +
                   $"{ConfigSettings.SwipeRetention}-" +
                   ConfigSettings.ConfiguredQRScanner + ConfigSettings.ConfiguredQRScannerPath +
                   ConfigSettings.ReaderName +
                   $"{ConfigSettings.SkipWelcome}-{ConfigSettings.ShowScanAnotherCard}";
        }

        private void NumericText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            
            // The input is rejected when it contains any non-digit character: typing "7" passes,
            // while "7a" or "-" sets Handled and is blocked.
            Regex regex = new Regex("[^0-9]+"); //regex that matches disallowed text  
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// The message action runs before the await, so the message is visible while UpdateSchemes
        /// runs.
        /// </summary>
        private async void RefreshSchemesButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowBusy();

                // The message action shows the message first. The close action in finally always
                // dismisses it, even if UpdateSchemes throws.
                GetMessageAction().Invoke(this, new MessageOptions(UiStrings.xw()));
                

                await GetViewModel().UpdateSchemes();
            }
            finally
            {
                // Allow user to interact with program again

                GetCloseAction().Invoke();
                HideBusy();
            }
        }

        private void ShowBusy()
        {
            BusyOverlay.Visibility = Visibility.Visible;
        }

        private void HideBusy()
        {
            BusyOverlay.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The return on a cancelled confirmation still runs the finally block, so Init is
        /// re-awaited and the close action is invoked even when no message was shown.
        /// </summary>
        private async void RestartReaderButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowBusy();
                var messageBox = new global::ConfirmDialog(UiStrings.se(), UiStrings.sc(), true, UiStrings.illlilIIilii, UiStrings.ii1Ilillli1l);
                var confirmRestart = messageBox.ShowDialog();
                if (confirmRestart == null || !confirmRestart.Value)
                {
                    return;
                }

                BusyOverlay.Visibility = Visibility.Visible;
                GetMessageAction().Invoke(this, new MessageOptions(UiStrings.yk()));


                // On failure, the error type chooses the message. Types not listed in the switch
                // keep the UiStrings.aar() text, and SDKMisconfigured shares its text with
                // INTERNAL_ERROR.
                var restartResult = await ReaderInitializer.InitializeAsync(true, null, null, null);
                if (!restartResult.Success)
                {
                    var errorMessage = UiStrings.aar();
                    switch (restartResult.Error.ErrorType)
                    {
                        case SmartcardClientError.SmartcardClientErrorType.OFFLINE:
                            errorMessage = ErrorTextFormatter.ajt(UiStrings.nb());
                            break;
                        case SmartcardClientError.SmartcardClientErrorType.DeviceDisconnected:
                            errorMessage = ErrorTextFormatter.ajt(UiStrings.mj());
                            break;
                        case SmartcardClientError.SmartcardClientErrorType.INIT_APP_VERSION_IS_OUT_OF_DATE:
                            // Only this case reads restartResult.Result, placing DesiredAppVersion
                            // between the two formatted strings.
                            errorMessage = $"{ErrorTextFormatter.ajt(UiStrings.mp())}{restartResult.Result.DesiredAppVersion}?{ErrorTextFormatter.ajt(UiStrings.mq())}";
                            break;
                        case SmartcardClientError.SmartcardClientErrorType.SDKMisconfigured:
                        case SmartcardClientError.SmartcardClientErrorType.INTERNAL_ERROR:
                            errorMessage = ErrorTextFormatter.ajt(UiStrings.mn());
                            break;
                        case SmartcardClientError.SmartcardClientErrorType.MISSING_OR_BAD_PARAMETERS:
                            errorMessage = ErrorTextFormatter.ajt(UiStrings.mc());
                            break;
                    }

                    // The error goes through the message action with true as the third argument.
                    // The close action in finally runs after it.
                    GetMessageAction().Invoke(this, new MessageOptions(errorMessage, UiStrings.qv(), true));

                    // Log
                    RayGunLogger.Send(restartResult.Error);
                }
            }
            finally
            {
                // Re-initialises the view model whether the restart succeeded, failed or was
                // cancelled, before the overlay is hidden and the close action runs.
                await GetViewModel().Init();
                BusyOverlay.Visibility = Visibility.Collapsed;
                GetCloseAction().Invoke();
                HideBusy();
            }
        }

        /// <summary>
        /// Selecting an integration clears any selected scheme first, so the two selections stay
        /// mutually exclusive; the handler does nothing if the row's DataContext is not an
        /// IntegrationInfo.
        /// </summary>
        private void Integration_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var integration = ((FrameworkElement)sender).DataContext as IntegrationInfo;
            if (integration != null)
            {
                GetViewModel().SelectedScheme = null;
                GetViewModel().SelectedIntegration = integration;
            }
        }

        /// <summary>
        /// Mirror of the integration handler: a scheme selection clears the integration, and a
        /// non-SchemeInfo DataContext is ignored.
        /// </summary>
        private void Scheme_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var scheme = ((FrameworkElement)sender).DataContext as SchemeInfo;
            if (scheme != null)
            {
                GetViewModel().SelectedIntegration = null;
                GetViewModel().SelectedScheme = scheme;
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // UseShellExecute is set explicitly so the URI opens in the system's default
                // handler rather than being treated as an executable path; exceptions from the
                // launch are caught and ignored.
                Process.Start(new ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Pushes reader lists and retention choices to the view model. When no retention period is
        /// active, it defaults to the Never entry of the static list. RetentionPanel is hidden for
        /// Never and shown for any other period.
        /// </summary>
        public void UpdateReaders(List<CardReader> readers, List<CardReader> qrReaders)
        {
            GetViewModel().SetReaders(readers, qrReaders);
            GetViewModel().SetRetentionPeriods(retentionOptions);
            if (GetViewModel().ActiveSwipeRetentionPeriod == null)
            {
                GetViewModel().ActiveSwipeRetentionPeriod = retentionOptions.Find(i => i.RetentionPeriod == RetentionOption.Period.Never);
            }
            RetentionComboBox.SelectedItem = GetViewModel().ActiveSwipeRetentionPeriod;
            RetentionPanel.Visibility = GetViewModel().ActiveSwipeRetentionPeriod.RetentionPeriod == RetentionOption.Period.Never ? Visibility.Hidden : Visibility.Visible;
        }

        private void Setting_Changed(object sender, RoutedEventArgs e)
        {
            WriteSettings();
        }

        private void SchemeHeaderPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Passes null event args, which ClearSelectionButton_Click does not read.
            ClearSelectionButton_Click(sender, null);
        }

        private void ClearSelectionButton_Click(object sender, RoutedEventArgs e)
        {
            GetViewModel().SelectedScheme = null;
            GetViewModel().SelectedIntegration = null;
        }

        /// <summary>
        /// Helps scroll with the mouse
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            // Delta is positive when the wheel rolls away from the user, typically 120 per notch,
            // so subtracting it lowers the offset by 120 and scrolls up. Marking the event handled
            // stops parent elements from scrolling too.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        private void SdkDownloadButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Looks up the resource key through the element tree and application resources; a
                // missing key or a non-Uri value throws and is caught, so the click then does
                // nothing.
                Process.Start(new ProcessStartInfo(((Uri)FindResource("SmartcardSDKDownloadPage")).ToString()) { UseShellExecute = true });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes LoggingPath straight to ConfigSettings whenever a folder is picked, whether or
        /// not settingsLoaded is set; a cancelled pick changes nothing.
        /// </summary>
        private void BrowseLoggingPathButton_Click(object sender, RoutedEventArgs e)
        {
            if (CardDataParser.TryPickFolder(ConfigSettings.LoggingPath, out var loggingPath))
            {
                LoggingPathBox.Text = loggingPath;
                ConfigSettings.LoggingPath = loggingPath;
            }
        }

        /// <summary>
        /// The panel is shown only when the chosen period differs from the stored SwipeRetention
        /// value and is not Never. Reselecting the stored period, or choosing Never, hides it. The
        /// period's integer value is saved directly, bypassing settingsLoaded and WriteSettings.
        /// </summary>
        private void RetentionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var retentionOption = (RetentionOption)((ComboBox) sender).SelectedItem;
            if (retentionOption != null)
            {
                if ((int) retentionOption.RetentionPeriod != ConfigSettings.SwipeRetention &&
                    retentionOption.RetentionPeriod != RetentionOption.Period.Never)
                {
                    RetentionPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    RetentionPanel.Visibility = Visibility.Hidden;
                }
                ConfigSettings.SwipeRetention = (int) retentionOption.RetentionPeriod;
            }
        }
        private void AboutButton_Click(object sender, RoutedEventArgs e)
        {
            // The window hosting this control becomes the owner of the dialog.
            var aboutDialog = new AboutWindow(Window.GetWindow(this));
            aboutDialog.ShowDialog();
        }
        /// <summary>
        /// Called through Dispatcher.Invoke from WriteSettings when the settings snapshot changes,
        /// so the dialog is created on the UI thread.
        /// </summary>
        private void ShowSupportDialog()
        {
            var supportDialog = new SupportDialog(Window.GetWindow(this));
            supportDialog.ShowSupportDetails();
        }
    }
}
