using GalaSoft.MvvmLight;

namespace CalleTec.ViewModels.Windows
{
    /// <summary>
    /// DashboardPageViewModel class: view model of the dashboard page
    /// </summary>
    public class DashboardPageViewModel : ViewModelBase
    {
        /// <summary>
        /// DashboardPageViewModel
        /// </summary>
        public DashboardPageViewModel()
        {

        }
    }
}
