/*
 * One qualification: course title, achievement date, training provider, accrediting body, group
 * and category, provider details, an optional expiry and attached files.
 */
using System;
using System.Collections.Generic;

namespace OBMETRO.HCE.ManagementService.Public.Models
{
    public class SkillSightQualification
    {
        public string CourseTitle { get; set; }
        public DateTime AchievementDate { get; set; }
        public string TrainingProvider { get; set; }
        public string AccreditedBy { get; set; }
        public string Group { get; set; }
        public string Category { get; set; }
        public string Provider { get; set; }
        /// <summary>
        /// Nullable, unlike AchievementDate, so only the expiry may be absent.
        /// </summary>
        public DateTime? ExpiryDate { get; set; }
        public string ProviderWebsite { get; set; }
        public List<SkillSightFile> files { get; set; }
    }
}
