/*
 * Kind of card read event: plain read, swipe in, swipe out, or other.
 */
namespace OBMETRO.HCE.ManagementService.Public.Enumerations
{
    public enum enumCardReadSwipeType
    {
        READ,
        SWIPE_IN,
        SWIPE_OUT,
        OTHER
    }
}
