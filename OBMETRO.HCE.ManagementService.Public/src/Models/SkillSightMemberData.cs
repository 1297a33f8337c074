/*
 * A member's SkillSight data as separate lists of providers and qualifications.
 */
using System.Collections.Generic;

namespace OBMETRO.HCE.ManagementService.Public.Models
{
    public class SkillSightMemberData
    {
        public List<SkillSightProvider> Providers { get; set; }
        public List<SkillSightQualification> Qualifications { get; set; }
    }
}
