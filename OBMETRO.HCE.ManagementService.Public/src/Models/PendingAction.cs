/*
 * An action the server asks the client to take, with an accompanying message.
 */
namespace OBMETRO.HCE.ManagementService.Public.Models
{
    public class PendingAction
    {
        public string Message { get; set; }
        public string Action { get; set; }
    }
}
