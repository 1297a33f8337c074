/*
 * Returns the outcome of GetMemberCardSerialNumbers as a Success flag and failure reason text,
 * plus an array of serial numbers.
 */
namespace OBMETRO.SchemeMemberServiceAPI.Public.API.Response
{
    public class GetMemberCardSerialNumbersResponse
    {
        public bool Success { get; set; }
        public string FailureReason { get; set; }

        public string[] SerialNumbers { get; set; }

        public GetMemberCardSerialNumbersResponse() { }
    }
}
