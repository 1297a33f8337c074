using System.Windows;

namespace App.Views
{
    /// <summary>
    /// The program's start: the resources of App.xaml (among them the ViewModelLocator, which
    /// registers the services and view models), then the SDK's Init, then the main window.
    /// </summary>
    public partial class DesktopApp : Application
    {
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            ShutdownMode = ShutdownMode.OnMainWindowClose;

            var initResult = await ReaderInitializer.InitializeAsync(false, null, null, null);

            // Without the SDK the manual check cannot load its schemes, so the main window opens on
            // the settings page (with its restart button) and the error is shown over it.
            var mainWindow = new MainWindow(initResult.Success);
            MainWindow = mainWindow;
            mainWindow.Show();

            if (!initResult.Success)
            {
                RayGunLogger.Send(initResult.Error);
                new MessageDialog(mainWindow, UiStrings.qv(), initResult.Error.ErrorType.ToString(), NotificationTypes.NotificationLevel.Error, true, null).ShowDialog();
            }
        }
    }
}
