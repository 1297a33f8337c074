/*
 * Lists the ways a card read can come about, from NFC to manual checks.
 */
namespace CalleTec.Model
{
    public enum CardReadType
    {
        NFC,
        QR,
        SEARCH,
        MANUALLY_CHECKED_BY_USER,
        BackdoorQr,
        Smartcard
    }
}
