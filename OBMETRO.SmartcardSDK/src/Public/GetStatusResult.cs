namespace OBMETRO.SmartcardSDK.Public
{
    /// <summary>
    /// The result of the management service connection test.
    /// </summary>
    public class GetStatusResult
    {
        /// <summary>
        /// Plain fields with no validation; every value is left at its default (false, zero enum
        /// value, null) until a caller assigns it.
        /// </summary>
        private bool initialised;
        private ConnectionStatus connectionStatus;
        private string sdkVersion;

        /// <summary>
        /// Constructor.
        /// </summary>
        public GetStatusResult()
        {

        }

        /// <summary>
        /// Gets/sets if the SDK is initialised successfully.
        /// </summary>
        public bool Initialised
        {
            get => initialised;
            set => initialised = value;
        }

        /// <summary>
        /// Gets/sets the result of getting the service connection status.
        /// </summary>
        public ConnectionStatus ConnectionStatus
        {
            get => connectionStatus;
            set => connectionStatus = value;
        }

        /// <summary>
        /// Gets/sets the SDK version.
        /// </summary>
        public string SDKVersion
        {
            // Nothing here fills this in, so it stays null unless the caller sets it.
            get => sdkVersion;
            set => sdkVersion = value;
        }
    }
}
