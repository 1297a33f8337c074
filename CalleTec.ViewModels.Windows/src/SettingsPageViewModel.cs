using System.Collections.Generic;
using System.Threading.Tasks;
using CalleTec.Model;
using GalaSoft.MvvmLight;
using OBMETRO.SmartcardSDK.Public;
using OBMETRO.SmartcardSDK.Public.Models;

namespace CalleTec.ViewModels.Windows
{
    /// <summary>
    /// SettingsPageViewModel class: tabs, readers, retention and the schemes and integrations of the SDK
    /// </summary>
    public class SettingsPageViewModel : ViewModelBase
    {
        /// <summary>
        /// The tabs of the settings page
        /// </summary>
        public enum SettingsTab
        {
            Cards,
            Advanced,
            Smartcards,
            About
        }

        /// <summary>
        /// SettingsPageViewModel
        /// </summary>
        public SettingsPageViewModel()
        {

        }

        private SettingsTab activeTab;

        /// <summary>
        /// Gets or [sets] the tab shown
        /// </summary>
        public SettingsTab ActiveTab
        {
            get => activeTab;

            set
            {
                activeTab = value;
                RaisePropertyChanged();
            }
        }

        private List<SchemeInfo> schemeInfoList = new List<SchemeInfo>();

        /// <summary>
        /// Gets the schemes held in the SDK's local storage (loaded by Init)
        /// </summary>
        public List<SchemeInfo> SchemeInfoList
        {
            get => schemeInfoList;

            private set
            {
                schemeInfoList = value;
                RaisePropertyChanged();
            }
        }

        private List<IntegrationInfo> integrationInfoList = new List<IntegrationInfo>();

        /// <summary>
        /// Gets the integrations held in the SDK's local storage (loaded by Init)
        /// </summary>
        public List<IntegrationInfo> IntegrationInfoList
        {
            get => integrationInfoList;

            private set
            {
                integrationInfoList = value;
                RaisePropertyChanged();
            }
        }

        private SchemeInfo selectedScheme;

        /// <summary>
        /// Gets or [sets] the selected scheme
        /// </summary>
        public SchemeInfo SelectedScheme
        {
            get => selectedScheme;

            set
            {
                selectedScheme = value;
                RaisePropertyChanged();
            }
        }

        private IntegrationInfo selectedIntegration;

        /// <summary>
        /// Gets or [sets] the selected integration
        /// </summary>
        public IntegrationInfo SelectedIntegration
        {
            get => selectedIntegration;

            set
            {
                selectedIntegration = value;
                RaisePropertyChanged();
            }
        }

        private List<CardReader> cardReaders = new List<CardReader>();

        /// <summary>
        /// Gets the card readers (set by SetReaders)
        /// </summary>
        public List<CardReader> CardReaders
        {
            get => cardReaders;

            private set
            {
                cardReaders = value;
                RaisePropertyChanged();
            }
        }

        private List<CardReader> qrCardReaders = new List<CardReader>();

        /// <summary>
        /// Gets or [sets] the QR card readers
        /// </summary>
        public List<CardReader> QRCardReaders
        {
            get => qrCardReaders;

            set
            {
                qrCardReaders = value;
                RaisePropertyChanged();
            }
        }

        private List<RetentionOption> retentionPeriods = new List<RetentionOption>();

        /// <summary>
        /// Gets the swipe retention choices (set by SetRetentionPeriods)
        /// </summary>
        public List<RetentionOption> RetentionPeriods
        {
            get => retentionPeriods;

            private set
            {
                retentionPeriods = value;
                RaisePropertyChanged();
            }
        }

        private RetentionOption activeSwipeRetentionPeriod;

        /// <summary>
        /// Gets or [sets] the swipe retention choice in force
        /// </summary>
        public RetentionOption ActiveSwipeRetentionPeriod
        {
            get => activeSwipeRetentionPeriod;

            set
            {
                activeSwipeRetentionPeriod = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Loads the schemes and integrations from the SDK's local storage. An SDK error (e.g. not
        /// initialised) leaves the lists as they were.
        /// </summary>
        public async Task Init()
        {
            var result = await Task.Run(() => SmartcardClient.GetSchemeList());
            if (result.Success)
            {
                SchemeInfoList = result.Result.SchemeInfoList;
                IntegrationInfoList = result.Result.IntegrationInfoList;
            }
        }

        /// <summary>
        /// Fetches the scheme and integration configuration from the server into the SDK's local
        /// storage, then reloads the lists
        /// </summary>
        public async Task UpdateSchemes()
        {
            await SmartcardClient.UpdateSchemeConfig(null);
            await Init();
        }

        /// <summary>
        /// Sets the card readers and the QR card readers
        /// </summary>
        /// <param name="readers">Card readers</param>
        /// <param name="qrReaders">QR card readers</param>
        public void SetReaders(List<CardReader> readers, List<CardReader> qrReaders)
        {
            CardReaders = readers;
            QRCardReaders = qrReaders;
        }

        /// <summary>
        /// Sets the swipe retention choices; the one stored in the settings becomes the active one
        /// (null when none matches)
        /// </summary>
        /// <param name="retentionOptions">Swipe retention choices</param>
        public void SetRetentionPeriods(List<RetentionOption> retentionOptions)
        {
            RetentionPeriods = retentionOptions;
            ActiveSwipeRetentionPeriod = retentionOptions.Find(i => (int)i.RetentionPeriod == ConfigSettings.SwipeRetention);
        }
    }
}
