using Iso7816;
using Iso7816.Serialization;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace OBMETRO.SmartcardSDK.Models
{
    /// <summary>
    /// Target AID with optional key set version, security level and raw APDUs for an operation.
    /// </summary>
    class Metadata
    {
        //things that matter (Changed) to server
        private String aid;
        private List<CommandApdu> apduCommands;
        private Nullable<int> key_set_version;
        private Nullable<int> security_level;
        private String data_key_definition;

        public string AID { get => aid; set => aid = value; }
        public int? KeySetVersion { get => key_set_version; set => key_set_version = value; }
        public int? SecurityLevel { get => security_level; set => security_level = value; }
        /// <summary>
        /// "random" makes DeriveKey use a random data encryption key instead of the configured one.
        /// </summary>
        public string DataKeyDefinition { get => data_key_definition; set => data_key_definition = value; }

        /// <summary>
        /// Each APDU is read and written through the hex pair converter rather than as a default
        /// JSON object.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(ApduHexPairsConverter))]
        public List<CommandApdu> APDUCommands { get => apduCommands; set => apduCommands = value; }
    }
}
