/*
 * Response body reporting only whether the device token change succeeded.
 */
namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class AppChangeOfDeviceTokenResponse
    {
        public bool success { get; set; }
    }
}
