/*
 * Account details response: success, failure reason, email address, and the mobile number with its
 * country code held separately.
 */
namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class GetAccountInfoResponse
    {
        public bool Success { get; set; }
        public string FailureReason { get; set; }
        public string EmailAddress { get; set; }
        public string MobileNumber { get; set; }
        public string MobileNumberCountryCode { get; set; }
    }
}
