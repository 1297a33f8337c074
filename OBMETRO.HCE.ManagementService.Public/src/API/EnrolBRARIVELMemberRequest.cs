using System;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// Links a BRARIVEL number and card serial number to a single app installation.
    /// </summary>
    public class EnrolBRARIVELMemberRequest
    {
        /// <summary>
        /// This value should be the unique guid value that is associated with this app installation, obtained at registration time
        /// </summary>
        public Guid? appID { get; set; }

        /// <summary>
        /// This value is the brarivel number of the user on the card
        /// </summary>
        public string brarivelNumber { get; set; }

        /// <summary>
        /// This value will be the serial number of the card, again to be used with the app ID above
        /// </summary>
        public string cardSerialNumber { get; set; }
    }
}
