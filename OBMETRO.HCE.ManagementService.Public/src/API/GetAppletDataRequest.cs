using System;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// Requests applet data for one BRARIVEL number.
    /// </summary>
    public class GetAppletDataRequest
    {
        /// <summary>
        /// Timestamp when last updated. If value is null or empty, not returned.
        /// </summary>
        public DateTime? lastUpdated { get; set; }

        /// <summary>
        /// The applet name or type being requested
        /// </summary>
        public string appletName { get; set; }

        /// <summary>
        /// The brarivel number associated with this users card.
        /// </summary>
        public string brarivelNumber { get; set; }
    }
}
