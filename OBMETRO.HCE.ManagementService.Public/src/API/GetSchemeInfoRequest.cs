/*
 * Requests scheme information for one global scheme ID string.
 */
namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class GetSchemeInfoRequest
    {
        public string GlobalSchemeID { get; set; }
    }
}
