using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// V2 adds the last config download time, so the server can send only what changed.
    /// </summary>
    public class GetAppConfigRequestV2
    {
        /// <summary>
        /// The unique app installation identifier previously informed to the server during app registration. A blank value should not be passed.
        /// </summary>
        public string DeviceToken { get; set; }

        /// <summary>
        /// The version number of the app performing the request. An example version number could be &quot;2.1.3&quot;. The software version should comply using standard version semantics.
        /// </summary>
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// What is the last day and time the scheme config has been downloaded by the app, in UTC time. If the app has yet to download the scheme config, pass in null.
        /// </summary>
        public DateTime? SchemeConfigLastUpdated { get; set; }

        /// <summary>
        /// What is the current UTC date and time of the device. As well as being a good practice, it's useful for MSW to know this for logging and troubleshooting.
        /// </summary>
        public DateTime? DeviceTimeUTC { get; set; }

        /// <summary>
        /// The version of the OS that the request is orginating from
        /// </summary>
        public string OSVersion { get; set; }
    }
}
