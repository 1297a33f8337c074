/*
 * One manifest entry per card serial, with active and forced-refresh flags.
 */
using Newtonsoft.Json;
using System;

namespace OBMETRO.HCE.ManagementService.Public.Models
{
    public class CardManifest
    {
        public string SerialNumber { get; set; }
        /// <summary>
        /// Sent as loadedAppID on the wire.
        /// </summary>
        [JsonProperty("loadedAppID")]
        public Guid? AppInstanceID { get; set; }
        public bool IsActive { get; set; }
        public bool ForceCardDataRefresh { get; set; }
    }
}
