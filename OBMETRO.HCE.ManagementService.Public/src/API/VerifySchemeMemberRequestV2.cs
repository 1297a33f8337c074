using System.Collections.Generic;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// Call this repeatedly, adding the requested values each time, until AreMissingValues is
    /// false.
    /// </summary>
    public class VerifySchemeMemberRequestV2
    {
        /// <summary>
        /// The users registration number (typically printed directly on the card)
        /// </summary>
        public string RegistrationNumber { get; set; }

        /// <summary>
        /// The ION Global Scheme ID.
        /// </summary>
        public string GlobalSchemeID { get; set; }

        /// <summary>
        /// A key/value object of dynamic information that forms part of the 
        /// verification criteria. The always posted value BRARIVELNumber must be
        /// present, the other key/value's would have been derived from the previous
        /// response if AreMissingValues returned true. This API can be called as many
        /// times as it takes to meet the criteria.
        /// </summary>
        public Dictionary<string, string> VerificationValues { get; set; }
    }
}
