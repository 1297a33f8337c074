using OBMETRO.HCE.ManagementService.Public.Enumerations;
using System.Collections.Generic;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// V1 verification, which names the scheme with a nullable enum sent as a number.
    /// </summary>
    public class VerifySchemeMemberRequest
    {
        /// <summary>
        /// The users registration number (typically printed directly on the card)
        /// </summary>
        public string RegistrationNumber { get; set; }

        /// <summary>
        /// The users scheme, for example OPENDOORS or PREMIERLEAGUE.
        /// </summary>
        public enumCardScheme? SchemeName { get; set; }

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
