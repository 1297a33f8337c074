using OBMETRO.HCE.ManagementService.Public.Enumerations;
using System;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// Reports a read of a card token and asks for that card's data.
    /// </summary>
    public class GetCardDataFromReadTokenRequest
    {
        /// <summary>
        /// The unique GUID previously returned from a call to EnrolCard
        /// </summary>
        public Guid CardReadToken { get; set; }
        /// <summary>
        /// Lets each read payload be identified individually.
        /// </summary>
        public Guid PayloadUniqueID { get; set; }
        public DateTime? CardReadDateTime { get; set; }
        /// <summary>
        /// Nullable enums sent as numbers, so the member order is part of the wire format.
        /// </summary>
        public enumCardReadSwipeType? CardReadSwipeType { get; set; }
        public enumCardReadSwipeMethod? CardReadSwipeMethod { get; set; }

        /// <summary>
        /// For scanning card swipes, name of the reader in this case.
        /// Max length 255 chars.
        /// </summary>
        public string ReaderName { get; set; }

        /// <summary>
        /// For scanning card swipes - if they occurr on a device which has location
        /// enabled, this will be the human readable location name. Max length 255 chars.
        /// </summary>
        public string LocationName { get; set; }

        /// <summary>
        /// For scanning card swipes, in this case the DataTag
        /// </summary>
        public string DataTag { get; set; }

        /// <summary>
        /// Longitude of reader (if LBS enabled).
        /// </summary>
        public double Longitude { get; set; }

        /// <summary>
        /// Latitude of reader (if LBS enabled).
        /// </summary>
        public double Latitude { get; set; }

        /// <summary>
        /// Client QR Initialisation Vector. Not all cards will require this, pass null or empty here if you do not require the functionality.
        /// </summary>
        public string IVKey { get; set; }

        /// <summary>
        /// Is the client telling us they think there's no card data on the device? Hope not...but.
        /// </summary>
        public bool NoCardData { get; set; }
    }
}
