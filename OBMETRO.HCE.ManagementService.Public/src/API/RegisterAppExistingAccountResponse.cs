/*
 * Registration result for an existing account: success, the nullable app ID and account number, a
 * failure reason, and the holder's name and mobile details.
 */
using System;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class RegisterAppExistingAccountResponse
    {
        public bool Success { get; set; }
        public Guid? AppID { get; set; }
        public long AccountNumber { get; set; }
        public string FailureReason { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string MobileNumber { get; set; }
        public string MobileNumberCountryCode { get; set; }
    }
}
