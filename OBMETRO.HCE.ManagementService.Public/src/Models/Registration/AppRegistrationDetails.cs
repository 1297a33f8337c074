/*
 * Device and app details sent at registration: app name, platform, device token, phone number,
 * device details, software version and hardware ID.
 */
namespace OBMETRO.HCE.ManagementService.Public.Models.Registration
{
    public class AppRegistrationDetails
    {
        public string AppName { get; set; }
        public string Platform { get; set; }
        public string DeviceToken { get; set; }
        public string TelephoneNumber { get; set; }
        public string DeviceDetails { get; set; }
        public string SoftwareVersion { get; set; }
        public string HardwareDeviceID { get; set; }
        /// <summary>
        /// Nullable, so an omitted value stays null rather than false.
        /// </summary>
        public bool? DeviceMayHaveBeenRooted { get; set; }
    }
}
