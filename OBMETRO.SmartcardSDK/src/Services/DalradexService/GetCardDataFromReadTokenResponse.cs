/*
 * Holds the outcome of a card-data lookup, and the constructor chosen decides which of three cases
 * it is. The two-string constructor gives SUCCESS with data, a signature and a sync time stamped
 * at that moment in UTC. The one-string constructor gives REJECTED with a reason, and the
 * parameterless one gives RETRY_LATER. Result is written to JSON as the enum name.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using OBMETRO.SmartcardSDK.Public;

namespace OBMETRO.SmartcardSDK.Services.DalradexService
{
    class GetCardDataFromReadTokenResponse
    {
        private string _CardData = null;
        private string _CardDataSignature = null;
        private DateTime _CardDataSyncDateTime = DateTime.MinValue;
        /// <summary>
        /// Every constructor overwrites this initializer, so SUCCESS here never decides the
        /// outcome.
        /// </summary>
        private enumGetCardDataResponse _Result = enumGetCardDataResponse.SUCCESS;
        private string _RejectionReason = null;


        public GetCardDataFromReadTokenResponse(string cardData, string cardDataSignature)
        {
            this.Result = enumGetCardDataResponse.SUCCESS;
            this.CardData = cardData;
            this.CardDataSignature = cardDataSignature;
            // Taken when the object is built, so it gives the time of construction, not the time
            // the card data was produced.
            this.CardDataSyncDateTime = DateTime.UtcNow;
        }

        /// <summary>
        /// On this path CardData and CardDataSignature stay null and CardDataSyncDateTime stays
        /// DateTime.MinValue.
        /// </summary>
        public GetCardDataFromReadTokenResponse(string rejectionReason)
        {
            this.Result = enumGetCardDataResponse.REJECTED;
            this.RejectionReason = rejectionReason;
        }

        /// <summary>
        /// Newtonsoft.Json uses a public parameterless constructor when one exists, so a
        /// deserialized response with no Result in its JSON reads as RETRY_LATER.
        /// </summary>
        public GetCardDataFromReadTokenResponse()
        {
            this.Result = enumGetCardDataResponse.RETRY_LATER;
        }

        public string CardData
        {
            get => _CardData;
            set => _CardData = value;
        }
        public string CardDataSignature
        {
            get => _CardDataSignature;
            set => _CardDataSignature = value;
        }
        public DateTime CardDataSyncDateTime
        {
            get => _CardDataSyncDateTime;
            set => _CardDataSyncDateTime = value;
        }

        /// <summary>
        /// StringEnumConverter writes the member name, for example "REJECTED", and not its number;
        /// a payload must therefore use the names.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enumGetCardDataResponse Result
        {
            get => _Result;
            set => _Result = value;
        }
        public string RejectionReason
        {
            get => _RejectionReason;
            set => _RejectionReason = value;
        }
    }

}
