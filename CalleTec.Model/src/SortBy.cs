/*
 * Sort orders for card lists: swipe time, surname, expiry date or status.
 */
namespace CalleTec.Model
{
    public enum SortBy
    {
         SWIPETIMEDESC,
         SWIPETIMEASC,
         SURNAMEASC,
         SURNAMEDESC,
         EXPIRYDATEDESC,
         EXPIRYDATEASC,
         CARDSCANSTATUS
    }
}
