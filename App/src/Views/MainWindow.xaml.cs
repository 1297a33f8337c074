using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using PCSC.Monitoring;
using OBMETRO.SmartcardSDK.Public;
using OBMETRO.SmartCard.Communication;
using OBMETRO.SmartCard.Communication.API;
using CalleTec.Model;
using CalleTec.Services.Utils;

namespace App.Views
{
    /// <summary>
    /// The program's window: hosts the manual check and settings pages with their view models from
    /// the locator, shows the messages they and the card scan manager send, and reads the cards
    /// put on the smart card readers and the QR codes the configured QR scanner program writes.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly CardScanManager cardScanManager;
        private readonly SmartCardCommunicator communicator;
        private Window messageWindow;
        private Process qrScanner;

        /// <summary>
        /// sdkReady false (the SDK's Init failed) opens the settings page instead of the manual
        /// check, which needs the SDK's schemes.
        /// </summary>
        public MainWindow(bool sdkReady)
        {
            InitializeComponent();

            // No XAML sets these DataContexts: each page and control gets its view model here.
            var locator = (ViewModelLocator)Application.Current.Resources["Locator"];
            manualCheckPage.DataContext = locator.ManualCheckPage;
            manualCheckPage.BasicDetailsView.DataContext = locator.CoreData;
            manualCheckPage.CitbView.DataContext = locator.Citb;
            manualCheckPage.QualificationsView.DataContext = locator.Qualifications;
            manualCheckPage.CourseSightView.DataContext = locator.CourseSight;
            settingsPage.DataContext = locator.SettingsPage;

            manualCheckPage.SetCardSelectedHandler((sender, args) => ScansChanged());
            settingsPage.SetMessageAction(ShowMessage);
            settingsPage.SetCloseAction(CloseMessage);

            // Created after the locator, which registers the card scan service it resolves.
            cardScanManager = new CardScanManager();
            cardScanManager.SetMessageHandler(ShowMessage);
            cardScanManager.SetRefreshNotifier(ScansChanged);
            cardScanManager.PurgeOldScans();

            // Every callback is set before Start: the communicator calls them without null checks.
            communicator = new SmartCardCommunicator();
            communicator.CommunicatorReady = (sender, args) => UpdateReaders();
            communicator.ReportError = (sender, args) => Logger.WriteLog(args.ReaderName + ": " + args.Message, args.Exception);
            communicator.ReportProgress = (sender, args) => Logger.WriteLog(args.ReaderName + ": " + args.Message);
            communicator.CardInserted = CardInserted;
            communicator.CardRemoved = (sender, args) => Dispatcher.BeginInvoke(new Action(UpdateReaders));
            communicator.ReceiveCardData = ReceiveCardData;
            ReaderInitializer.Communicator = communicator;
            communicator.Start();

            ShowPage(sdkReady ? (UserControl)manualCheckPage : settingsPage);
        }

        /// <summary>
        /// Shows one page and dismisses it, which reloads it. The QR scanner follows the settings
        /// page's choice from here on.
        /// </summary>
        private void ShowPage(UserControl page)
        {
            manualCheckPage.Visibility = page == manualCheckPage ? Visibility.Visible : Visibility.Collapsed;
            settingsPage.Visibility = page == settingsPage ? Visibility.Visible : Visibility.Collapsed;
            ((IDismissable)page).Dismiss();
            UpdateQrScanner();
        }

        /// <summary>
        /// Runs the QR scanner program picked in Settings while one is configured; each line it
        /// writes on its standard output is one scanned QR code.
        /// </summary>
        private void UpdateQrScanner()
        {
            var path = ConfigSettings.ConfiguredQRScannerPath;
            if (qrScanner != null && !qrScanner.HasExited && qrScanner.StartInfo.FileName == path)
            {
                return;
            }
            StopQrScanner();
            if (string.IsNullOrWhiteSpace(path))
            {
                return;
            }
            try
            {
                qrScanner = new Process() { StartInfo = new ProcessStartInfo(path) { UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true } };
                qrScanner.OutputDataReceived += QrScanner_OutputDataReceived;
                qrScanner.Start();
                qrScanner.BeginOutputReadLine();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                qrScanner = null;
            }
        }

        private void StopQrScanner()
        {
            try
            {
                if (qrScanner != null && !qrScanner.HasExited)
                {
                    qrScanner.Kill();
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            qrScanner?.Dispose();
            qrScanner = null;
        }

        /// <summary>
        /// Runs on the scanner's output thread, as the NFC reads run on the monitor's: reads the QR
        /// code through the SDK (offline when QR offline mode is on) and stores it as a scan.
        /// </summary>
        private async void QrScanner_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.Data))
            {
                return;
            }
            try
            {
                await cardScanManager.ReadCardByQRCodeAsync(UiStrings.sa(), e.Data.Trim(), ConfigSettings.QROfflineModeEnabled);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void ManualCheckButton_Click(object sender, RoutedEventArgs e)
        {
            ShowPage(manualCheckPage);
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            ShowPage(settingsPage);
        }

        /// <summary>
        /// A message without IsDialog stays up until CloseMessage; a dialog message waits for the
        /// user. Callable from any thread.
        /// </summary>
        private void ShowMessage(object sender, MessageOptions options)
        {
            Dispatcher.Invoke(() =>
            {
                if (options.IsDialog)
                {
                    new MessageDialog(this, options.Title, options.Message, options.Level, options.ShowLogMessageButton, null).ShowDialog();
                }
                else
                {
                    messageWindow?.Close();
                    messageWindow = new MessageWindow(this, options.Message, options.Level, options.IconPath, options.CardIconPath);
                    messageWindow.Show();
                }
            });
        }

        private void CloseMessage()
        {
            Dispatcher.Invoke(() =>
            {
                messageWindow?.Close();
                messageWindow = null;
            });
        }

        /// <summary>
        /// A card joined the scan list: offers to scan another unless the user turned that off.
        /// </summary>
        private void ScansChanged()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ConfigSettings.ShowScanAnotherCard)
                {
                    new NotificationPopup(this).ShowPopup();
                }
            }));
        }

        /// <summary>
        /// The NFC readers with their card's ATR as status (empty when no card is on the reader),
        /// and the QR scanner when one is configured.
        /// </summary>
        private void UpdateReaders()
        {
            var readers = new List<CardReader>();
            foreach (var readerName in communicator.ListCardReaders() ?? new string[0])
            {
                var atr = communicator.GetReaderStatus(readerName)?.Atr;
                readers.Add(new CardReader()
                {
                    Name = readerName,
                    Status = atr != null && atr.Length > 0 ? BitConverter.ToString(atr) : string.Empty,
                    ReaderType = CardReaderType.NFCReader
                });
            }

            var qrReaders = new List<CardReader>();
            if (!string.IsNullOrWhiteSpace(ConfigSettings.ConfiguredQRScannerPath))
            {
                qrReaders.Add(new CardReader() { Name = UiStrings.sa(), Status = string.Empty, ReaderType = CardReaderType.Qr });
            }

            settingsPage.UpdateReaders(readers, qrReaders);
        }

        /// <summary>
        /// Runs on the monitor's thread: reads the card's serial number and ATR, which raises
        /// ReceiveCardData.
        /// </summary>
        private void CardInserted(object sender, CardStatusEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(UpdateReaders));
            communicator.ReadCardData(e.ReaderName);
        }

        /// <summary>
        /// Reads the card on the reader through the SDK (synced with the card service unless NFC
        /// offline mode is on) and stores it as a scan.
        /// </summary>
        private async void ReceiveCardData(object sender, ReceiveCardDataEventArgs e)
        {
            try
            {
                var syncOptions = ConfigSettings.NFCOfflineModeEnabled ? SmartcardClient.SyncOptions.NO_SYNC : SmartcardClient.SyncOptions.SYNC;
                var result = await SmartcardClient.ReadCard(communicator.CurrentReader, syncOptions, progress => Logger.WriteLog(progress.Status));
                if (result.Success && result.Result?.CardData != null)
                {
                    cardScanManager.CreateFromCardData(result.Result.CardData, null, DateTime.UtcNow,
                        syncOptions == SmartcardClient.SyncOptions.SYNC, !result.Result.CardSynced, e);
                    return;
                }

                RayGunLogger.Send(result.Error);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            ShowMessage(this, new MessageOptions(MessageKeys.UnknownErrorReadingCard(), MessageKeys.UnknownErrorReadingCardTitle(), true, true, null, null, NotificationTypes.NotificationLevel.Info));
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // The notification popup follows the window.
            Messenger.Default.Send(new ParentPosChangeMessage());
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (communicator.IsMonitoring)
            {
                communicator.StopMonitoring();
            }
            StopQrScanner();
            messageWindow?.Close();
        }
    }
}
