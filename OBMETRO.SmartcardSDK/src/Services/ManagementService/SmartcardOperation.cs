/*
 * Describes one named operation with an optional transaction Guid and its APDU commands, each kept
 * as a raw byte array.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace OBMETRO.SmartcardSDK.Services.ManagementService
{
    internal class SmartcardOperation
    {
        private string name;
        private Guid? transaction;
        /// <summary>
        /// Starts as an empty list so commands can be added without a null check, though the public
        /// setter can still replace it, even with null.
        /// </summary>
        private ICollection<byte[]> apduCommands = new List<byte[]>();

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
        public ICollection<byte[]> ApduCommands {
            get { return this.apduCommands; }
            set { this.apduCommands = value; }
        }

    }
}
