/*
 * New-account result: success, a nullable app ID, the account number and a failure reason.
 */
using System;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class RegisterAppNewAccountResponse
    {
        public bool Success { get; set; }
        public Guid? AppID { get; set; }
        public long AccountNumber { get; set; }
        public string FailureReason { get; set; }
    }
}
