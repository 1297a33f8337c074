using CalleTec.Model;
using GalaSoft.MvvmLight;

namespace CalleTec.ViewModels.Windows
{
    /// <summary>
    /// CoreDataViewModel class: the card shown on the general tab and its warning
    /// </summary>
    public class CoreDataViewModel : ViewModelBase
    {
        /// <summary>
        /// CoreDataViewModel
        /// </summary>
        public CoreDataViewModel()
        {

        }

        private BRARIVELAppletData selectedCard;

        /// <summary>
        /// Gets or [sets] the selected card
        /// </summary>
        public BRARIVELAppletData SelectedCard
        {
            get => selectedCard;

            set
            {
                selectedCard = value;
                RaisePropertyChanged();
            }
        }

        private string warningText;

        /// <summary>
        /// Gets or [sets] the warning text (null when the card has no warning)
        /// </summary>
        public string WarningText
        {
            get => warningText;

            set
            {
                warningText = value;
                RaisePropertyChanged();
            }
        }
    }
}
