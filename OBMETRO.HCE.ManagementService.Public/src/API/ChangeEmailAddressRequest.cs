/*
 * Request pairing a new email address with the account password.
 */
namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class ChangeEmailAddressRequest
    {
        public string NewEmailAddress { get; set; }
        public string Password { get; set; }
    }
}
