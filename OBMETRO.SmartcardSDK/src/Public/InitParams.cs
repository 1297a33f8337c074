namespace OBMETRO.SmartcardSDK.Public
{
    /// <summary>
    /// Initialisation params for the SDK. 
    /// </summary>
    public class InitParams
    {
        /// <summary>
        /// All six values are plain strings with no validation or trimming, so null and empty pass
        /// through unchanged to whatever reads them.
        /// </summary>
        private string apiKey;

        private string appIdentifierName;

        private string appVersion;

        private string appFriendlyName;

        private string osVersion;

        private string deviceModel;

        /// <summary>
        /// Constructor.
        /// </summary>
        public InitParams()
        {

        }

        /// <summary>
        /// Gets/sets the unique API key for the app that is consuming this SDK.
        /// </summary>
        public string ApiKey
        {
            // A null key is accepted here; any check for a missing key has to happen where the
            // params are consumed.
            get => apiKey;
            set => apiKey = value;
        }

        /// <summary>
        /// Gets/sets the identifier name for this application.
        /// </summary>
        public string AppIdentifierName
        {
            get => appIdentifierName;
            set => appIdentifierName = value;
        }

        /// <summary>
        /// Gets/sets the app version.
        /// </summary>
        public string AppVersion
        {
            get => appVersion;
            set => appVersion = value;
        }

        /// <summary>
        /// Gets/sets a more descriptive friendly name for the app.
        /// </summary>
        public string AppFriendlyName
        {
            get => appFriendlyName;
            set => appFriendlyName = value;
        }

        /// <summary>
        /// Gets/sets the host machine OS version.
        /// </summary>
        public string OsVersion
        {
            // Supplied by the caller, not read from the runtime, so it reports whatever the host
            // app passes in.
            get => osVersion;
            set => osVersion = value;
        }

        /// <summary>
        /// Gets/sets the device model name.
        /// </summary>
        public string DeviceModel
        {
            get => deviceModel;
            set => deviceModel = value;
        }
    }
}
