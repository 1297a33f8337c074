/*
 * One success flag and failure reason covering the whole unenrol list.
 */
namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class UnEnrolCardResponse
    {
        public bool Success { get; set; }
        public string FailureReason { get; set; }
    }
}
