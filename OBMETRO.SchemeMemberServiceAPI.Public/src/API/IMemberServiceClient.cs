/*
 * Declares the four asynchronous calls of the membership client; each takes its own request object
 * and returns a response object carrying a Success flag and FailureReason text alongside any
 * result data.
 */
using System.Threading.Tasks;
using OBMETRO.SchemeMemberServiceAPI.Public.API.Request;
using OBMETRO.SchemeMemberServiceAPI.Public.API.Response;

namespace OBMETRO.SchemeMemberServiceAPI.Public.API
{
    /// <summary>
    /// Public Interface for direct calls to the online membership application
    /// </summary>
    public interface IMemberServiceClient
    {
        Task<GetMemberCardDataResponse> GetMemberCardData(GetMemberCardDataRequest request);
        Task<GetMemberCardSerialNumbersResponse> GetMemberCardSerialNumbers(GetMemberCardSerialNumbersRequest request);
        Task<VerifyMemberResponse> VerifyMember(VerifyMemberRequest request);
        Task<CardActivatedResponse> CardActivated(CardActivatedRequest request);
    }
}
