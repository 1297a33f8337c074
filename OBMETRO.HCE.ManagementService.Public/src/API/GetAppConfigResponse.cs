using OBMETRO.HCE.ManagementService.Public.Models;
using System.Collections.Generic;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// May be null, which callers should treat as no schemes.
    /// </summary>
    public class GetAppConfigResponse
    {
        /// <summary>
        /// Scheme config is a list of schemes per user.
        /// </summary>
        public List<SchemeConfig> SchemeConfigs { get; set; }
    }
}
