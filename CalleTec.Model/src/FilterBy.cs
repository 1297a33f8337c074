/*
 * Time windows for filtering history, from today back to all records.
 */
namespace CalleTec.Model
{
    public enum FilterBy
    {
        TODAY,
        LAST3DAYS,
        LASTWEEK,
        LASTMONTH,
        ALL
    }
}
