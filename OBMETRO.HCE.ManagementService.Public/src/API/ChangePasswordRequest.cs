/*
 * Request carrying the current and replacement passwords for an account.
 */
namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class ChangePasswordRequest
    {
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
    }
}
