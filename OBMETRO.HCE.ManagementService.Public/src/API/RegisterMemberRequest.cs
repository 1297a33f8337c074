/*
 * Member sign-up request with email, password, first name and last name, all camel-cased.
 */
namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class RegisterMemberRequest
    {
        public string emailAddress { get; set; }
        public string password { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
    }
}
