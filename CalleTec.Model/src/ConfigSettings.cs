/*
 * Keeps the application's settings in static fields that the static constructor fills once from
 * the current user's registry key and from App.config, and exposes each through a static property.
 * Registry-backed setters update the field and write the value straight back to that key, so
 * changes survive a restart; SkillSightAPI, SmartCardSDKEnvironment and the two API keys change
 * only the in-memory copy. Values are stored in the shape Registry.SetValue infers from their
 * type, and the constructor parses each back the matching way. The proxy password goes through
 * SimpleCrypto: it is encrypted in the registry and held as plain text in the field.
 */
using Microsoft.Win32;
using System;
using System.Configuration;
using System.IO;
using System.Reflection;

namespace CalleTec.Model

{
    public static class ConfigSettings
    {
        /// <summary>
        /// Runs once, before the first use of any member. An exception here, such as bool.Parse
        /// meeting a stored value other than True or False, or an int cast meeting a value stored
        /// as a string, becomes a TypeInitializationException, and every later access to the class
        /// throws it again.
        /// </summary>
        static ConfigSettings()
        {
            // GetExecutingAssembly returns the assembly this class is compiled into, so this is
            // that assembly's version, not necessarily the started executable's.
            AppVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // The trailing backslash lets a file name be appended without adding a separator.
            AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Go Smart\";

            // Ensures the folder exists before anything reads AppDataPath.
            if (!Directory.Exists(AppDataPath))
                Directory.CreateDirectory(AppDataPath);

            // Same path as Metadata.RegistryKeyPath; every setter repeats this literal, so moving
            // the key means changing all of them.
            string registryKey = @"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\";

            // This write creates the key when it is absent. Registry.GetValue returns null rather
            // than the given default when the key itself is missing, which would make the Parse
            // calls below throw; with the key in place, each missing value name yields its
            // default.
            SetRegValue(registryKey, "Created", true);

            // AppSettings returns null for a missing entry.
            SkillSightAPI = ConfigurationManager.AppSettings["SkillSightAPI"];

            // SwipeRetention resolves in three steps: 4, then App.config if the entry exists, then
            // the registry value if one is stored. int.TryParse sets its out variable to 0 when
            // parsing fails, so an App.config entry of "abc" gives 0, not 4.
            int appliedSwipeRetentionPeriod = 4;

            if (ConfigurationManager.AppSettings["SwipeRetention"] != null)
                int.TryParse(ConfigurationManager.AppSettings["SwipeRetention"], out appliedSwipeRetentionPeriod);

            // Booleans are stored as the strings True and False, because SetRegValue passes a bool
            // and Registry.SetValue saves types it does not recognise through ToString; the string
            // cast and Parse depend on that. bool.Parse ignores case.
            loggingEnabled = Boolean.Parse((string)Registry.GetValue(registryKey, "LoggingEnabled", "False"));
            // String settings read null when never written. Once a setter has stored null,
            // SetRegValue has written an empty string, so later starts read "" instead of null.
            loggingPath = (string)Registry.GetValue(registryKey, "LoggingPath", null);
            saveDetailsPath = (string)Registry.GetValue(registryKey, "SaveDetailsPath", null);
            saveDetails = bool.Parse((string)Registry.GetValue(registryKey, "SaveDetails", "False"));
            saveImages = bool.Parse((string)Registry.GetValue(registryKey, "SaveImages", "False"));
            // A Guid is saved in its string form; calling ToString on either the stored string or
            // the Guid.Empty default gives text Guid.Parse accepts. Guid.Empty means no station ID
            // yet, which the StationID getter replaces.
            stationID = Guid.Parse(Registry.GetValue(registryKey, "StationID", Guid.Empty).ToString());
            nfcOfflineModeEnabled = bool.Parse((string)Registry.GetValue(registryKey, "NFCOfflineModeEnabled", "False"));
            qrOfflineModeEnabled = bool.Parse((string)Registry.GetValue(registryKey, "QROfflineModeEnabled", "False"));
            // Defaults to true when absent, like ShowScanAnotherCard.
            persistenceEnabled = Boolean.Parse((string)Registry.GetValue(registryKey, "PersistenceEnabled", "True"));
            // Registry.SetValue stores an int as a DWORD, so values written by the SwipeRetention
            // setter come back boxed as int and the cast succeeds; a stored registry value
            // overrides both earlier defaults.
            swipeRetention = (int)Registry.GetValue(registryKey, "SwipeRetention", appliedSwipeRetentionPeriod);
            dataProtection = bool.Parse((string)Registry.GetValue(registryKey, "DataProtection", "False"));
            // The default text matches the FilterBy member TODAY, though the setting is kept as a
            // plain string.
            filterByPeriod = (string)Registry.GetValue(registryKey, "HistoryFilterBy", "TODAY");
            exportLocation = (string)Registry.GetValue(registryKey, "HistoryExportLocation", null);
            saveCardSaveSettings = bool.Parse((string)Registry.GetValue(registryKey, "SaveCardSaveSettings", "False"));

            // These three come only from App.config and are never written back; missing entries
            // give null.
            SmartCardSDKEnvironment = ConfigurationManager.AppSettings["SmartCardSDKEnvironment"];
            SkillSightAPIKey = ConfigurationManager.AppSettings["SkillSightAPIKey"];
            CourseSightAPIKey = ConfigurationManager.AppSettings["CourseSightAPIKey"];

            skillSightDisclaimerRead = Boolean.Parse((string)Registry.GetValue(registryKey, "SkillSightDisclaimerRead", "False"));
            // Defaults to string.Empty rather than null, so an unconfigured scanner and its path
            // read as empty text.
            configuredQRScanner = (string)Registry.GetValue(registryKey, "ConfiguredQRScanner", string.Empty);
            configuredQRScannerPath = ((string)Registry.GetValue(registryKey, "ConfiguredQRScannerPath", string.Empty));

            // Falls back to the machine name until a ReaderName has been stored.
            readerName = (string)Registry.GetValue(registryKey, "ReaderName", Environment.MachineName);

            // Same three-step resolution as SwipeRetention: 30 seconds, then App.config, then the
            // registry; a non-numeric App.config entry yields 0.
            int autoSyncSpeed = 30;
            if (ConfigurationManager.AppSettings["RetryPendingFrequencyInSec"] != null)
                int.TryParse(ConfigurationManager.AppSettings["RetryPendingFrequencyInSec"], out autoSyncSpeed);

            autoSyncTime = (int)Registry.GetValue(registryKey, "RetryPendingFrequencyInSec", autoSyncSpeed);

            skipWelcome = bool.Parse((string)Registry.GetValue(registryKey, "SkipWelcome", "False"));
            showScanAnotherCard = bool.Parse((string)Registry.GetValue(registryKey, "ShowScanAnotherCard", "True"));

            termsAndConditionsAccepted = Boolean.Parse((string)Registry.GetValue(registryKey, "TermsAndConditionsAccepted", "False"));

            // Contains the setting that determines the default 'From:' address to use for emails
            fromAddress = (string)Registry.GetValue(registryKey, "FromAddress", "noreply@vendor.example");

            dontShowExportConfirmation = Boolean.Parse((string)Registry.GetValue(registryKey, "DontShowExportConfirmation", "False"));
            dontShowSaveConfirmation = Boolean.Parse((string)Registry.GetValue(registryKey, "DontShowSaveConfirmation", "False"));

            // Reads -1 when no score has been stored.
            ratingScore = (int)Registry.GetValue(registryKey, "RatingScore", -1);

            // RatingPeriodStart is saved as the DateTime's current-culture string, and TryParse
            // reads it back with the same culture. A missing value gives "", TryParse fails, and
            // the property setter rather than the field is used, so the current UTC time is also
            // written to the registry and the period start stays fixed over later restarts.
            if (!DateTime.TryParse(Registry.GetValue(registryKey, "RatingPeriodStart", string.Empty).ToString(), out ratingPeriodStart))
                RatingPeriodStart = DateTime.UtcNow;

            selectedCamera = (string)Registry.GetValue(registryKey, "SelectedCamera", null);

            flipCamera = bool.Parse((string)Registry.GetValue(registryKey, "FlipCamera", "False"));
            proxyUri = (string)Registry.GetValue(registryKey, "ProxyURL", null);
            proxyUsername = (string)Registry.GetValue(registryKey, "ProxyUsername", null);
            proxyPassword = (string)Registry.GetValue(registryKey, "ProxyPassword", null);

            // The registry holds Base64 ciphertext made by the ProxyPassword setter; decrypting
            // here leaves plain text in the field. Blank or absent values are left untouched, and
            // a stored value that is not valid ciphertext throws inside this constructor.
            if (!string.IsNullOrWhiteSpace(proxyPassword))
                proxyPassword = new SimpleCrypto().Decrypt(proxyPassword);

            proxyUri = (string)Registry.GetValue(registryKey, "ProxyURL", null);
            // Null until LastStartupVersion has been set once.
            lastStartupVersion = (string)Registry.GetValue(registryKey, "LastStartupVersion", null);
        }


        /// <summary>
        /// Writes one named value under key, creating the key if needed. Registry.SetValue rejects
        /// null data, so null becomes an empty string. The stored kind follows the data's type: an
        /// int becomes a DWORD, while a bool or Guid is stored as its string form.
        /// </summary>
        private static void SetRegValue(string key, string value, object data)
        {
            if (data != null)
                Registry.SetValue(key, value, data);
            else
                Registry.SetValue(key, value, string.Empty);
        }


        #region Constructor Initialized Values
        /// <summary>
        /// Both are set in the static constructor and are read-only afterwards.
        /// </summary>
        public static string AppDataPath { get; }

        public static string AppVersion { get; }
        #endregion

        #region Registry

        /// <summary>
        /// Registry-backed setters set the field before writing the registry, so the in-memory
        /// value has already changed if the write throws. Reads never touch the registry; they
        /// return the field.
        /// </summary>
        public static bool LoggingEnabled
        {
            get { return loggingEnabled; }
            set
            {
                loggingEnabled = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "LoggingEnabled", value);
            }
        }

        public static bool NFCOfflineModeEnabled
        {
            get { return nfcOfflineModeEnabled; }
            set
            {
                nfcOfflineModeEnabled = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "NFCOfflineModeEnabled", value);
            }
        }

        public static bool QROfflineModeEnabled
        {
            get { return qrOfflineModeEnabled; }
            set
            {
                qrOfflineModeEnabled = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "QROfflineModeEnabled", value);
            }
        }

        public static bool PersistenceEnabled
        {
            get { return persistenceEnabled; }
            set
            {
                persistenceEnabled = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "PersistenceEnabled", value);
            }
        }

        public static string LoggingPath
        {
            get { return loggingPath; }
            set
            {
                loggingPath = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "LoggingPath", value);
            }
        }

        public static string SaveDetailsPath
        {
            get { return saveDetailsPath; }
            set
            {
                saveDetailsPath = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "SaveDetailsPath", value);
            }
        }

        public static bool SaveDetails
        {
            get { return saveDetails; }
            set
            {
                saveDetails = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "SaveDetails", value);
            }
        }

        public static bool SaveImages
        {
            get { return saveImages; }
            set
            {
                saveImages = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "SaveImages", value);
            }
        }

        public static bool DataProtection
        {
            get { return dataProtection; }
            set
            {
                dataProtection = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "DataProtection", value);
            }
        }

        /// <summary>
        /// Assigned lazily: while the field is Guid.Empty, the first read makes a new Guid, keeps
        /// it in the field, writes it to the registry and returns it, so later reads and restarts
        /// return that same value.
        /// </summary>
        public static Guid StationID
        {
            get
            {
                if (stationID == Guid.Empty)
                {
                    var tempId = Guid.NewGuid();
                    stationID = tempId;
                    SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "StationID", tempId);
                    return tempId;
                }

                return stationID;
            }

            // Setting Guid.Empty stores the empty Guid, so the next read generates and saves a
            // fresh one.
            set
            {
                stationID = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "StationID", value);
            }
        }

        public static string HistoryFilterBy
        {
            get { return filterByPeriod; }
            set
            {
                filterByPeriod = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "HistoryFilterBy", value);
            }
        }

        public static string SelectedCamera
        {
            get { return selectedCamera; }
            set
            {
                selectedCamera = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "SelectedCamera", value);
            }
        }

        public static bool FlipCamera
        {
            get
            {
                return flipCamera;
            }
            set
            {
                flipCamera = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "FlipCamera", value);
            }
        }

        public static string HistoryExportLocation
        {
            get { return exportLocation; }
            set
            {
                exportLocation = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "HistoryExportLocation", value);
            }
        }

        /// <summary>
        /// No range check: zero or negative values are stored as given.
        /// </summary>
        public static int SwipeRetention
        {
            get { return swipeRetention; }
            set
            {
                swipeRetention = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "SwipeRetention", value);
            }
        }


        public static bool SaveCardSaveSettings
        {
            get { return saveCardSaveSettings; }
            set
            {
                saveCardSaveSettings = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "SaveCardSaveSettings", value);
            }
        }


        /// <summary>
        /// In-memory only: the setter does not touch the registry, so a new value lasts until the
        /// process ends and the next start reads App.config again. Its backing field is endpoint.
        /// </summary>
        public static string SkillSightAPI
        {
            get { return endpoint; }
            set { endpoint = value; }
        }

        public static bool SkillSightDisclaimerRead
        {
            get { return skillSightDisclaimerRead; }
            set
            {
                skillSightDisclaimerRead = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "SkillSightDisclaimerRead", value);
            }
        }

        public static string ConfiguredQRScanner
        {
            get { return configuredQRScanner; }
            set
            {
                configuredQRScanner = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "ConfiguredQRScanner", value);
            }
        }

        public static string ConfiguredQRScannerPath
        {
            get { return configuredQRScannerPath; }
            set
            {
                configuredQRScannerPath = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "ConfiguredQRScannerPath", value);
            }
        }

        public static string ReaderName
        {
            get { return readerName; }
            set
            {
                readerName = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "ReaderName", value);
            }
        }

        #endregion

        #region App.config
        /// <summary>
        /// Like SkillSightAPI, these three setters change only the field.
        /// </summary>
        public static string SmartCardSDKEnvironment
        {
            get { return smartCardSDKEnvironment; }
            set { smartCardSDKEnvironment = value; }
        }

        public static string SkillSightAPIKey
        {
            get { return skillSightAPIKey; }
            set { skillSightAPIKey = value; }
        }

        public static string CourseSightAPIKey
        {
            get { return courseSightAPIKey; }
            set { courseSightAPIKey = value; }
        }

        /// <summary>
        /// The static constructor reads neither drift value, so both start at 0 and change only
        /// through their setters, without being persisted.
        /// </summary>
        public static long DalradexTimeDriftMS

        {
            get { return dalradexTimeDriftMS; }
            set { dalradexTimeDriftMS = value; }
        }

        public static long DalradexTimeDriftThresholdSeconds

        {
            get { return dalradexTimeDriftThresholdSeconds; }
            set { dalradexTimeDriftThresholdSeconds = value; }
        }

        /// <summary>
        /// Though grouped with App.config values, this setter and the next three persist to the
        /// registry, and for this one a stored registry value overrides the App.config entry at
        /// start-up.
        /// </summary>
        public static int RetryPendingFrequencyInSec
        {
            get { return autoSyncTime; }
            set
            {
                autoSyncTime = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "RetryPendingFrequencyInSec", value);
            }
        }

        public static bool SkipWelcome
        {
            get { return skipWelcome; }
            set
            {
                skipWelcome = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "SkipWelcome", value);
            }
        }

        public static bool ShowScanAnotherCard
        {
            get { return showScanAnotherCard; }
            set
            {
                showScanAnotherCard = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "ShowScanAnotherCard", value);
            }
        }

        public static string FromAddress
        {
            get { return fromAddress; }
            set
            {
                fromAddress = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "FromAddress", value);
            }
        }

        #endregion

        #region Persistant Settings

        public static bool TermsAndConditionsAccepted
        {
            get { return termsAndConditionsAccepted; }
            set
            {
                termsAndConditionsAccepted = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "TermsAndConditionsAccepted", value);
            }
        }

        public static bool DontShowExportConfirmation
        {
            get { return dontShowExportConfirmation; }
            set
            {
                dontShowExportConfirmation = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "DontShowExportConfirmation", value);
            }
        }

        public static bool DontShowSaveConfirmation
        {
            get { return dontShowSaveConfirmation; }
            set
            {
                dontShowSaveConfirmation = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "DontShowSaveConfirmation", value);
            }
        }

        public static int RatingScore
        {
            get { return ratingScore; }
            set
            {
                ratingScore = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "RatingScore", value);
            }
        }

        /// <summary>
        /// Calls Registry.SetValue directly; a DateTime is not a registry type, so it is saved as
        /// its current-culture string, which the static constructor reads back with
        /// DateTime.TryParse.
        /// </summary>
        public static DateTime RatingPeriodStart
        {
            get { return ratingPeriodStart; }
            set
            {
                ratingPeriodStart = value;
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "RatingPeriodStart", value);
            }
        }

        /// <summary>
        /// Stored under the registry name ProxyURL, which the static constructor reads.
        /// </summary>
        public static string ProxyUri
        {
            get { return proxyUri; }
            set
            {
                proxyUri = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "ProxyURL", value);
            }
        }

        public static string ProxyUsername
        {
            get { return proxyUsername; }
            set
            {
                proxyUsername = value;
                SetRegValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "ProxyUsername", value);
            }
        }

        /// <summary>
        /// The field keeps plain text while the registry gets SimpleCrypto's Base64 output. The
        /// value must not be null: Encrypt's UTF-8 encoding throws on null, after the field has
        /// already changed.
        /// </summary>
        public static string ProxyPassword
        {
            get { return proxyPassword; }
            set
            {
                proxyPassword = value;
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "ProxyPassword", new SimpleCrypto().Encrypt(value));
            }
        }

        /// <summary>
        /// Calls Registry.SetValue directly, so a null value throws instead of being stored as an
        /// empty string as SetRegValue would.
        /// </summary>
        public static string LastStartupVersion
        {
            get { return lastStartupVersion; }
            set
            {
                lastStartupVersion = value;
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\Example Vendor\Go Smart\", "LastStartupVersion", value);
            }
        }

        #endregion

        #region Backing Fields

        /// <summary>
        /// Shared process-wide; endpoint backs SkillSightAPI.
        /// </summary>
        private static string endpoint;
        private static string smartCardSDKEnvironment;
        private static string skillSightAPIKey;
        private static string courseSightAPIKey;
        private static long dalradexTimeDriftMS;
        private static long dalradexTimeDriftThresholdSeconds;
        private static string loggingPath;
        private static bool loggingEnabled;
        private static string saveDetailsPath;
        private static bool saveDetails;
        private static bool saveImages;
        private static Guid stationID;
        private static bool nfcOfflineModeEnabled;
        private static bool qrOfflineModeEnabled;
        private static bool persistenceEnabled;
        private static bool dataProtection;
        private static int swipeRetention;
        /// <summary>
        /// Backs HistoryFilterBy.
        /// </summary>
        private static string filterByPeriod;
        /// <summary>
        /// Backs HistoryExportLocation.
        /// </summary>
        private static string exportLocation;
        private static bool saveCardSaveSettings;
        private static bool skillSightDisclaimerRead;
        private static string configuredQRScanner;
        private static string configuredQRScannerPath;
        private static string readerName;
        /// <summary>
        /// Backs RetryPendingFrequencyInSec.
        /// </summary>
        private static int autoSyncTime;
        private static bool skipWelcome;
        private static bool showScanAnotherCard;
        private static string fromAddress;
        private static bool termsAndConditionsAccepted;
        private static bool dontShowExportConfirmation;
        private static bool dontShowSaveConfirmation;
        private static int ratingScore;
        private static DateTime ratingPeriodStart;
        private static string selectedCamera;
        private static bool flipCamera;
        private static string proxyUri;
        private static string proxyUsername;
        /// <summary>
        /// Holds the decrypted password.
        /// </summary>
        private static string proxyPassword;
        private static string lastStartupVersion;
        #endregion
    }
}
