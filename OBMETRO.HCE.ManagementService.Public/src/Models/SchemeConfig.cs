using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using OBMETRO.HCE.ManagementService.Public.Enumerations;

namespace OBMETRO.HCE.ManagementService.Public.Models
{
    /// <summary>
    /// Per-scheme retention and refresh settings returned by the V1 GetAppConfig call.
    /// </summary>
    public class SchemeConfig
    {
        /// <summary>
        /// Written as the member name, such as "BRARIVEL", not as a number. Renaming enumCardScheme
        /// members breaks clients, but reordering them does not.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enumCardScheme CardScheme { get; set; }

        /// <summary>
        /// What is the amount of time (in days) after the expiry date of a BRARIVEL card before the card is automatically removed from the device.
        /// </summary>
        public int ExpiredCardRetentionBeforeAutoRemoveInDays { get; set; }

        /// <summary>
        /// What is the amount of time (in days) after a cancelled card has been informed to the device/client that the card is automatically removed from the device.
        /// </summary>
        public int CancelledCardRetentionBeforeAutoRemoveInDays { get; set; }

        /// <summary>
        /// How long is the card data on the app valid for from the last contact with the device (in hours).
        /// </summary>
        public int RefreshCardDataEveryHours { get; set; }
    }
}
