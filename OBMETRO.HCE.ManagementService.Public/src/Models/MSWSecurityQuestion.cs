/*
 * A selectable security question: its numeric ID and display text.
 */
namespace OBMETRO.HCE.ManagementService.Public.Models
{
    public class MSWSecurityQuestion
    {
        public long QuestionID { get; set; }
        public string Question { get; set; }
    }
}
