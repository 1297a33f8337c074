using System;

namespace OBMETRO.HCE.ManagementService.Public.Models
{
    /// <summary>
    /// Per-scheme settings and identifiers returned in GetAppConfigResponseV2. The three retention
    /// and refresh values mirror SchemeConfig.
    /// </summary>
    public class SchemeInfo
    {
        /// <summary>
        /// The users's membership number for the particular card scheme.
        /// For BRARIVEL cards, this will be the BRARIVEL number.
        /// For other cards, this will be the users username as the
        /// client does not require the id per se.
        /// </summary>
        public string SchemeMemberNumber { get; set; }

        /// <summary>
        /// Friendly scheme name as displayed in ION.
        /// </summary>
        public string FriendlySchemeName { get; set; }

        /// <summary>
        /// Public identifier for the order. Now the primary identifier.
        /// </summary>
        public string GlobalSchemeID { get; set; }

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

        /// <summary>
        /// Render pack identfier
        /// </summary>
        public string GlobalRenderPackID { get; set; }

        /// <summary>
        /// Where on MSW can clients download the CORE pack for the card. Not all card types will need this (or rarely ever) - a value of NULL in this field indicates no core pack download URL is available.
        /// </summary>
        public string RenderPackURL { get; set; }

        /// <summary>
        /// What is the API Key to use when calling the MSW Pack Information API's. A value of NULL in this field indicates no core pack info available.
        /// </summary>
        public string RenderPackAPIKey { get; set; }

        /// <summary>
        /// Unique QR Key required to support QR fallbacks. Not all cards will require this. A value of NULL in this field indicates the card does not support QR fallback.
        /// </summary>
        public string QRKey { get; set; }

        /// <summary>
        /// Unique QR InitialisationVector  required to support QR fallbacks. Not all cards will require this. A value of NULL in this field indicates the card does not support QR fallback.
        /// </summary>
        public string QRIV { get; set; }

        /// <summary>
        /// Unique metadata for the member. Not all cards will require this. A value of NULL in this field indicates the card does not require any meta data.
        /// </summary>
        public string MetadataID { get; set; }

        /// <summary>
        /// When using the card within the standard card app, a feature on ION will allow the admin user to create a custom message complete with phone number to be displayed in the standard app. A value of NULL will indicate that no support number has been set at the card-level, so you can assume the normal defaults.
        /// </summary>
        public string SupportNumber { get; set; }

        /// <summary>
        /// When did general join the scheme (may not make much difference to the app but useful to know)
        /// </summary>
        public DateTime JoinDate { get; set; }
    }
}
