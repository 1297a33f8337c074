using GalaSoft.MvvmLight;

namespace CalleTec.ViewModels.Windows
{
    /// <summary>
    /// MainViewModel class: view model of the main window
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// MainViewModel
        /// </summary>
        public MainViewModel()
        {

        }
    }
}
