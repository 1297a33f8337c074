/*
 * Returns the outcome of VerifyMember, keeping the Success flag and FailureReason apart from the
 * IsVerified flag, together with the member number, mobile number, email address and primary card
 * data.
 */
using OBMETRO.SchemeMemberServiceAPI.Public.Models;

namespace OBMETRO.SchemeMemberServiceAPI.Public.API.Response
{
    public class VerifyMemberResponse
    {
        public string SchemeMemberNumber { get; set; }

        public string MobileNumber { get; set; }

        public string EmailAddress { get; set; }

        public bool Success { get; set; }

        public string FailureReason { get; set; }

        public bool IsVerified { get; set; }

        public MemberCardData PrimaryCardData { get; set; }

        public VerifyMemberResponse() { }
    }
}
