/*
 * Sign-up result reduced to a single camel-cased success flag.
 */
namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class RegisterMemberResponse
    {
        public bool success { get; set; }
    }
}
