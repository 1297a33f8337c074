using System;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// Result of loading a card by registration number. The card fields are meaningful only when
    /// Success is true.
    /// </summary>
    public class GetLoadCardListResponse
    {
        public bool Success { get; set; }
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
        /// Date/Time the enrolment was performed
        /// </summary>
        public DateTime CardDataSyncDateTime { get; set; }

        /// <summary>
        /// True if this card is already loaded on another device as determined by the server. Generally
        /// this value should be ignored and no special processing performed, other than reporting it 
        /// the user.
        /// </summary>
        public bool IsCardLoadedOnAnotherDevice { get; set; }

        /// <summary>
        /// Array of serial numbers for cards already loaded on the device, if IsCardLoadedOnAnotherDevice
        /// is set to false, this will be an empty array.
        /// </summary>
        public string[] OtherCardSerialNumbers { get; set; }

        /// <summary>
        /// Only populated if IsCardLoadedOnAnotherDevice is set to true and informs the
        /// client how long you must wait in minutes before you can tell the server to
        /// replace the card on this device. Value will be 0 if unenrollment already allowed.
        /// Will not contain data IsCardLoadedOnAnotherDevice is false
        /// </summary>
        public long MinsUntilCardCanBeTransferred { get; set; }
    }
}
