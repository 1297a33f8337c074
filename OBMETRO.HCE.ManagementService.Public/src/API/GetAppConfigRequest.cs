using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// V1 config request. It has no timestamp, so the full config is always returned.
    /// </summary>
    public class GetAppConfigRequest
    {
        /// <summary>
        /// The unique app installation identifier previously informed to the server during app registration. A blank value should not be passed.
        /// </summary>
        public string DeviceToken { get; set; }

        /// <summary>
        /// The version number of the app performing the request. An example version number could be &quot;2.1.3&quot;. The software version should comply using standard version semantics.
        /// </summary>
        public string SoftwareVersion { get; set; }
    }
}
