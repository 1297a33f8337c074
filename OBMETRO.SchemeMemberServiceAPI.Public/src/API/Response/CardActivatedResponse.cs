/*
 * Reports whether the CardActivated call succeeded, with failure reason text.
 */
namespace OBMETRO.SchemeMemberServiceAPI.Public.API.Response
{
    public class CardActivatedResponse
    {
        public bool Success { get; set; }

        public string FailureReason { get; set; }

        public CardActivatedResponse()
        {
        }
    }
}
