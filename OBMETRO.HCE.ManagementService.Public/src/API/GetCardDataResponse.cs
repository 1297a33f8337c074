using System;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// The card data fields are meaningful only when Success is true.
    /// </summary>
    public class GetCardDataResponse
    {
        /// <summary>
        /// Check this before using any of the card data.
        /// </summary>
        public bool Success { get; set; }
        /// <summary>
        /// Will be blank on success.
        /// </summary>
        public string FailureReason { get; set; }

        /// <summary>
        /// Base64 string ready to be presented to the render pack for reading.
        /// </summary>
        public string CardData { get; set; }

        /// <summary>
        /// Base64 string ready to be presented to the render pack for reading.
        /// </summary>
        public string CardDataSignature { get; set; }

        /// <summary>
        /// True if this card is already loaded on another device as determined by the server. Generally
        /// this value should be ignored and no special processing performed, other than reporting it 
        /// the user.
        /// </summary>
        public bool IsCardLoadedOnAnotherDevice { get; set; }

        /// <summary>
        /// Date/Time the enrolment was performed
        /// </summary>
        public DateTime CardDataSyncDateTime { get; set; }

        /// <summary>
        /// Only populated if IsCardLoadedOnAnotherDevice is set to true and informs the
        /// client how long you must wait in minutes before you can tell the server to
        /// replace the card on this device. Value will be 0 if unenrollment already allowed. 
        /// Will not be set of IsCardLoadedOnAnotherDevice is false
        /// </summary>
        public long MinsUntilCardCanBeTransferred { get; set; }

        /// <summary>
        /// The unique token for this card read.
        /// </summary>
        public string CardReadToken { get; set; }
    }
}
