/*
 * A provider organisation with its website URL and a start date.
 */
using System;

namespace OBMETRO.HCE.ManagementService.Public.Models
{
    public class SkillSightProvider
    {
        public string OrganisationName { get; set; }
        public string WebSiteURL { get; set; }
        public DateTime StartDate { get; set; }
    }
}
