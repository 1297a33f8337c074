/*
 * Carries a registration number, scheme name and key-value verification entries for VerifyMember,
 * with IncludePrimaryCardData asking for the primary card's data in the response.
 */
using System.Collections.Generic;
using OBMETRO.SchemeMemberServiceAPI.Public.Models;

namespace OBMETRO.SchemeMemberServiceAPI.Public.API.Request
{
    public class VerifyMemberRequest
    {
        public string RegistrationNumber { get; set; }

        public string SchemeName { get; set; }

        public Dictionary<string, string> VerificationValues { get; set; }

        public bool IncludePrimaryCardData { get; set; }

        public VerifyMemberRequest() { }
    }
}
