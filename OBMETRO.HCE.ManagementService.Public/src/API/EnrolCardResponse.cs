/*
 * Enrolment result with success, failure reason, a card-transferred flag and a card read token.
 */
namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class EnrolCardResponse
    {
        public bool Success { get; set; }
        public string FailureReason { get; set; }
        public bool WasCardTransferred { get; set; }
        public string CardReadToken { get; set; }
    }
}
