/*
 * Carries the card serial number passed to the GetMemberCardData call.
 */
namespace OBMETRO.SchemeMemberServiceAPI.Public.API.Request
{
    public class GetMemberCardDataRequest
    {
        public string SerialNumber { get; set; }

        public GetMemberCardDataRequest() { }
    }
}
