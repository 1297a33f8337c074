using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// Written as names through StringEnumConverter on Result. Renaming members breaks clients.
    /// </summary>
    public enum enumGetCardDataResponse { SUCCESS, REJECTED, RETRY_LATER }

    /// <summary>
    /// The main card data response object used by the EnrolCard, SyncData and GetCardList
    /// API calls methods
    /// </summary>
    public class GetCardDataFromReadTokenResponse
    {
        /// <summary>
        /// Response Base64 encoded string of ObjectTLV containing the card structure to be 
        /// parsed into the render pack. This is only applicable if Result == SUCCESS
        /// </summary>
        public string CardData { get; set; }

        /// <summary>
        /// Response Base64 encoded string of ObjectTLV containing the individual values verified 
        /// against the card to be parsed into the render pack (for example the users full name.)
        /// This is only applicable if Result == SUCCESS
        /// </summary>
        public string CardDataSignature { get; set; }

        /// <summary>
        /// The date and time in UTC this card data was synced via the HCE Management Service API
        /// </summary>
        public DateTime CardDataSyncDateTime { get; set; }

        /// <summary>
        /// The result enum from the original call
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enumGetCardDataResponse Result { get; set; }

        /// <summary>
        /// For rejected calls, this is the detailed reason for the rejected read. Show this text to the user.
        /// </summary>
        public string RejectionReason { get; set; }

        /// <summary>
        /// Success response. The sync time is stamped when the object is built, not when the data
        /// was read.
        /// </summary>
        public GetCardDataFromReadTokenResponse(string cardData, string cardDataSignature)
        {
            Result = enumGetCardDataResponse.SUCCESS;
            CardData = cardData;
            CardDataSignature = cardDataSignature;
            CardDataSyncDateTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Rejected response. The card data fields and the sync time are left at their defaults.
        /// </summary>
        public GetCardDataFromReadTokenResponse(string rejectedReason)
        {
            Result = enumGetCardDataResponse.REJECTED;
            RejectionReason = rejectedReason;
        }

        /// <summary>
        /// Newtonsoft uses this parameterless constructor, so a payload that has no Result field
        /// deserialises as RETRY_LATER.
        /// </summary>
        public GetCardDataFromReadTokenResponse()
        {
            Result = enumGetCardDataResponse.RETRY_LATER;
        }
    }
}
