/*
 * A mobile number held as an ID plus its display form.
 */
namespace OBMETRO.HCE.ManagementService.Public.Models
{
    public class MobileNumber
    {
        public string NumberID { get; set; }
        public string NumberDisplay { get; set; }
    }
}
