using OBMETRO.HCE.ManagementService.Public.Models;
using System.Collections.Generic;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// Drives the loop in which the client keeps resubmitting VerifySchemeMemberRequestV2.
    /// </summary>
    public class VerifySchemeMemberResponseV2
    {
        /// <summary>
        /// Success or failure, if Success is false, FailureReason is populated with
        /// a CALLER FRIENDLY error message.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// A CALLER FRIENDLY message correlating to the reason why validation failed.
        /// </summary>
        public string FailureReason { get; set; }

        /// <summary>
        /// Member verified.
        /// </summary>
        public bool IsVerified { get; set; }

        /// <summary>
        /// The ION Global Scheme ID.
        /// </summary>
        public string GlobalSchemeID { get; set; }

        /// <summary>
        /// The users membership number for the particular card scheme. For BRARIVEL cards, this will be the BRARIVEL number. For other cards, this will be the users username as the client does not require the id per se.
        /// </summary>
        public string SchemeMemberNumber { get; set; }

        /// <summary>
        /// Scheme name as displayed in the client
        /// </summary>
        public string FriendlySchemeName { get; set; }

        /// <summary>
        /// True if more values are required to be presented to the server, performing another
        /// call to the same API as it takes to verify the member. Normal values required, 
        /// typically: BRARIVELNumber, FirstName, Surname, Or other phone number.
        /// </summary>
        public bool AreMissingValues { get; set; }

        /// <summary>
        /// Key/Value pair list of other values needed by the server, frequently BRARIVELNumber, FirstName, Surname...but optionally
        /// other information like OtherIdentificationNumber etc.
        /// </summary>
        public List<VerificationValue> MissingVerificationValues { get; set; }
    }
}
