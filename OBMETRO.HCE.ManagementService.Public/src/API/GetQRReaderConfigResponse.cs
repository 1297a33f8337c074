using System;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// Clock reference for QR readers, used the same way as in GetCardManifestResponse.
    /// </summary>
    public class GetQRReaderConfigResponse
    {
        /// <summary>
        /// UTC server DateTime, used to measure if the device's clock has travelled outside the threshold
        /// </summary>
        public DateTime ServerDateTimeUTC { get; set; }

        /// <summary>
        /// Warning threshold below which instructed the client to warn the member to return to the correct time.
        /// </summary>
        public long TimeWarningThresholdSeconds { get; set; }

    }
}
