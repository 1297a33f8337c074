/*
 * Returns a single SchemeInfo for the requested scheme, alongside a success flag and failure
 * reason.
 */
using OBMETRO.HCE.ManagementService.Public.Models;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class GetSchemeInfoResponse
    {
        public bool Success { get; set; }
        public string FailureReason { get; set; }
        public SchemeInfo SchemeInfo { get; set; }
    }
}
