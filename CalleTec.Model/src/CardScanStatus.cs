/*
 * Status values for a card scan, with All and EMPTY alongside the outcomes.
 */
namespace CalleTec.Model
{
    public enum CardScanStatus
    {
        Successful,
        Pending,
        Rejected,
        All,
        EMPTY,
        Written,
        WriteFailed,
        RejectedInvalidCsn
    }
}
