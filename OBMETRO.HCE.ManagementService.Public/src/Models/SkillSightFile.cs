/*
 * A SkillSight file reference: a nullable GUID identifier and a filename.
 */
using System;

namespace OBMETRO.HCE.ManagementService.Public.Models
{
    public class SkillSightFile
    {
        public Guid? fileid { get; set; }
        public string filename { get; set; }
    }
}
