/*
 * Reset start result: success, failure reason, and candidate mobile numbers, each with an ID and
 * display text.
 */
using OBMETRO.HCE.ManagementService.Public.Models;
using System.Collections.Generic;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class ResetPasswordInitialiseResponse
    {
        public bool Success { get; set; }
        public string FailureReason { get; set; }

        public List<MobileNumber> MobileNumbers { get; set; }
    }
}
