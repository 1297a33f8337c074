/*
 * Describes one named operation result with an optional transaction Guid and its APDU responses,
 * each kept as a raw byte array.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace OBMETRO.SmartcardSDK.Services.ManagementService
{
    internal class SmartcardOperationResponse
    {
        private string name;
        private Guid? transaction;
        /// <summary>
        /// Starts as an empty list so responses can be added without a null check, though the
        /// public setter can still replace it, even with null.
        /// </summary>
        private ICollection<byte[]> apduResponses = new List<byte[]>();

        [JsonProperty]
        public string Name {
            get { return this.name; }
            set { this.name = value; }
        }
        
        [JsonProperty]
        public Guid? Transaction {
            get { return this.transaction; }
            set { this.transaction = value; }
        }
        
        [JsonProperty]
        public ICollection<byte[]> ApduResponses {
            get { return this.apduResponses; }
            set { this.apduResponses = value; }
        }

    }
}
