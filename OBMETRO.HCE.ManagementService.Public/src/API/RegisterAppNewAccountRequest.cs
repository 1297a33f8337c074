/*
 * Creates an account while registering the app, sending device details, login credentials, and a
 * chosen security question ID with its answer.
 */
using OBMETRO.HCE.ManagementService.Public.Models.Registration;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class RegisterAppNewAccountRequest
    {
        public AppRegistrationDetails AppRegistrationDetails { get; set; }
        public string EmailAddress { get; set; }
        public string Password { get; set; }
        public long SecurityQuestionID { get; set; }
        public string SecurityQuestionAnswer { get; set; }
    }
}
