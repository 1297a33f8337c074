/*
 * Names one card by serial number and the reason it is being unenrolled.
 */
namespace OBMETRO.HCE.ManagementService.Public.Models
{
    public class CardToUnEnrol
    {
        public string SerialNumber { get; set; }
        public OBMETRO.HCE.ManagementService.Public.Enumerations.enumUnenrolReason UnenrolReason { get; set; }
    }
}
