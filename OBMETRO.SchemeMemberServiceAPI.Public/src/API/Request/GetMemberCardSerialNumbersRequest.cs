/*
 * Carries the member number and scheme name for GetMemberCardSerialNumbers, plus separate month
 * and day retention values for expired cards and for cancelled cards.
 */
namespace OBMETRO.SchemeMemberServiceAPI.Public.API.Request
{
    public class GetMemberCardSerialNumbersRequest
    {
        public string SchemeMemberNumber { get; set; }
        public string SchemeName { get; set; }
        public int ExpiryRetentionMonths { get; set; }
        public int ExpiryRetentionDays { get; set; }
        public int CancelledRetentionMonths { get; set; }
        public int CancelledRetentionDays { get; set; }
        public GetMemberCardSerialNumbersRequest() { }
    }
}
