using GalaSoft.MvvmLight;

namespace CalleTec.ViewModels.Windows
{
    /// <summary>
    /// CourseSightViewModel class: view model of the CourseSight tab
    /// </summary>
    public class CourseSightViewModel : ViewModelBase
    {
        /// <summary>
        /// CourseSightViewModel
        /// </summary>
        public CourseSightViewModel()
        {

        }
    }
}
