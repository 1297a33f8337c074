/*
 * Identifies one of three application pages: dashboard, card list, card details.
 */
namespace CalleTec.Model
{
    public enum AppPage
    {
        Dashboard,
        CardList,
        CardDetails,
    }
}
