using GalaSoft.MvvmLight;

namespace CalleTec.ViewModels.Windows
{
    /// <summary>
    /// SimpleDialogViewModel class
    /// </summary>
    public class SimpleDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// SimpleDialogViewModel
        /// </summary>
        public SimpleDialogViewModel()
        {
            
        }

        private string title;

        /// <summary>
        /// Gets or [sets] the title
        /// </summary>
        public string Title
        {
            get => title;

            set
            {
                title = value;
                // Raised on every assignment, even when the value is unchanged, so bindings
                // refresh each time. The parameterless call lets the compiler supply "Title" as
                // the property name.
                RaisePropertyChanged();
            }
        }

        private string body;

        /// <summary>
        /// Gets or [sets] the body
        /// </summary>
        public string Body
        {
            get => body;

            set
            {
                body = value;
                // Same as Title: notifies "Body" on every set, including null or repeated values.
                RaisePropertyChanged();
            }

        }
    }
}
