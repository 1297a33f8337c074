using GalaSoft.MvvmLight;

namespace CalleTec.ViewModels.Windows
{
    /// <summary>
    /// QualificationsViewModel class: view model of the qualifications tab
    /// </summary>
    public class QualificationsViewModel : ViewModelBase
    {
        /// <summary>
        /// QualificationsViewModel
        /// </summary>
        public QualificationsViewModel()
        {

        }
    }
}
