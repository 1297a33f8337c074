using System;
using OBMETRO.SmartcardSDK.Services.ManagementService;
using OBMETRO.SmartcardSDK.Services.DalradexService;

namespace OBMETRO.SmartcardSDK.Public
{
    /// <summary>
    /// The result from a call to <see cref="SmartcardSDK.Init(InitParams)"/>.
    /// </summary>
    public class InitResult
    {
        /// <summary>
        /// Fields stay at zero or null when the matching response is not supplied, so zero drift
        /// can also mean no config response was given.
        /// </summary>
        private long timeDriftMS;
        private long timeDriftThresholdSeconds;
        private string desiredAppVersion;
        private string requiredAppVersion;
        private VersionStatus versionStatus;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="getqrConfigResponse">Response object from the get QR config method.</param>
        /// <param name="appsResponse">Response object from the appsV2 method.</param>
        /// <param name="versionStatus">Version status for the running application.</param>
        internal InitResult(VersionStatus versionStatus, GetQRReaderConfigResponse getqrConfigResponse = null, AppsResponse appsResponse = null)
        {
            // Drift is only computed when a config response exists; otherwise TimeDriftMS and
            // TimeDriftThresholdSeconds remain zero.
            if (getqrConfigResponse != null)
            {
                // Math.Abs drops the sign, so a device clock that runs ahead and one that runs
                // behind both give a positive value. For example, a device 2.5 s ahead or behind
                // yields 2500. The value is in milliseconds, while the threshold is in seconds, so
                // multiply the threshold by 1000 before comparing.
                TimeDriftMS = (long)Math.Abs((DateTime.UtcNow - getqrConfigResponse.ServerDateTimeUTC).TotalMilliseconds);
                TimeDriftThresholdSeconds = getqrConfigResponse.TimeWarningThresholdSeconds;
            }

            // Without an apps response both version strings stay null.
            if (appsResponse != null)
            {
                DesiredAppVersion = appsResponse.DesiredVersion;
                RequiredAppVersion = appsResponse.RequiredVersion;
            }

            // Always assigned, even when both responses are null.
            this.VersionStatus = versionStatus;
        }

        /// <summary>
        /// Gets/sets the calculated time drift in milliseconds of the local device time compared to server time.
        /// </summary>
        public long TimeDriftMS
        {
            get => timeDriftMS;
            set => timeDriftMS = value;
        }

        /// <summary>
        /// Gets/sets the time drift threshold in seconds returned from the server, above which the consuming app is required to warn the user.
        /// </summary>
        public long TimeDriftThresholdSeconds
        {
            get => timeDriftThresholdSeconds;
            set => timeDriftThresholdSeconds = value;
        }

        /// <summary>
        /// Gets/sets the desired version string for the application.
        /// </summary>
        public string DesiredAppVersion
        {
            get => desiredAppVersion;
            set => desiredAppVersion = value;
        }

        /// <summary>
        /// Gets/sets the required version string for the application. If the application version is below the required version number,
        /// it can reasonable be assumed that the application will run out of date.
        /// </summary>
        public string RequiredAppVersion
        {
            get => requiredAppVersion;
            set => requiredAppVersion = value;
        }

        /// <summary>
        /// Gets/sets the version status for the running application. If this property equals <see cref="VersionStatus.VersionLow"/>
        /// the consuming application should notify a user than an update is required.
        /// </summary>
        public VersionStatus VersionStatus
        {
            get => versionStatus;
            set => versionStatus = value;
        }
    }
}
