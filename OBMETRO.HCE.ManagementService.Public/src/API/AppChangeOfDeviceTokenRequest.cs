/*
 * Request body carrying a single new device token string for the app installation.
 */
namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class AppChangeOfDeviceTokenRequest
    {
        public string newDeviceToken { get; set; }
    }
}
