/*
 * Lists security questions, each with a numeric ID and question text.
 */
using OBMETRO.HCE.ManagementService.Public.Models;
using System.Collections.Generic;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class GetSecurityQuestionsResponse
    {
        public List<MSWSecurityQuestion> Questions { get; set; }
    }
}
