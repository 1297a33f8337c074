/*
 * New, data updated or cancelled; the type of CardChangedNotificationRequest.Reason.
 */
namespace OBMETRO.HCE.ManagementService.Public.Enumerations
{
    public enum enumCardChangedReason
    {
        New,
        CardDataUpdated,
        Cancelled
    }
}
