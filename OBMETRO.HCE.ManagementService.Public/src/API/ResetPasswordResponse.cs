/*
 * Password reset result; Expired is reported separately from the success flag.
 */
namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class ResetPasswordResponse
    {
        public bool Success { get; set; }
        public bool Expired { get; set; }
        public string FailureReason { get; set; }
    }
}
