/*
 * Carries the serial number of a card for the CardActivated call.
 */
namespace OBMETRO.SchemeMemberServiceAPI.Public.API.Request
{
    public class CardActivatedRequest
    {
        public string SerialNumber { get; set; }

        public CardActivatedRequest()
        {
        }
    }
}
