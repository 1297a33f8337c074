/*
 * Updates the account's mobile number and its separate country code.
 */
namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class UpdateAccountDetailsRequest
    {
        public string MobileNumberCountryCode { get; set; }
        public string MobileNumber { get; set; }
    }
}
