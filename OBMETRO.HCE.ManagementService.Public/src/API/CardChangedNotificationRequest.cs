/*
 * Request describing a changed card by scheme name, scheme member number and serial number.
 */
using OBMETRO.HCE.ManagementService.Public.Enumerations;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class CardChangedNotificationRequest
    {
        public string SchemeMemberNumber { get; set; }
        public string SchemeName { get; set; }
        /// <summary>
        /// Nullable, so an omitted reason stays null rather than defaulting to New.
        /// </summary>
        public enumCardChangedReason? Reason { get; set; }
        public string SerialNumber { get; set; }
    }
}
