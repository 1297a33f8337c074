/*
 * Response wrapping a member's SkillSight providers and qualifications, with a success flag and
 * failure reason.
 */
using OBMETRO.HCE.ManagementService.Public.Models;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class GetSkillSightMemberDataResponse
    {
        public bool Success { get; set; }
        public string FailureReason { get; set; }

        public SkillSightMemberData SkillSightMemberData { get; set; }
    }
}
