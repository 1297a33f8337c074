/*
 * Registers an app installation against an existing account, sending device details with that
 * account's email and password.
 */
using OBMETRO.HCE.ManagementService.Public.Models.Registration;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class RegisterAppExistingAccountRequest
    {
        public AppRegistrationDetails AppRegistrationDetails { get; set; }
        public string EmailAddress { get; set; }
        public string Password { get; set; }
    }
}
