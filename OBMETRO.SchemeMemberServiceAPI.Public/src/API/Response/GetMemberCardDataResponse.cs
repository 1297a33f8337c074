/*
 * Returns the outcome of GetMemberCardData as a Success flag and failure reason text, plus the
 * card's data as a MemberCardData tree.
 */
using OBMETRO.SchemeMemberServiceAPI.Public.Models;

namespace OBMETRO.SchemeMemberServiceAPI.Public.API.Response
{
    public class GetMemberCardDataResponse
    {
        public bool Success { get; set; }
        public string FailureReason { get; set; }

        public MemberCardData CardData { get; set; }

        public GetMemberCardDataResponse() { }
    }
}
