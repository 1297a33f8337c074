/*
 * Identifies the kind of reader device in use: NFC, webcam or QR.
 */
namespace CalleTec.Model
{
    public enum CardReaderType
    {
        NFCReader,
        Webcam,
        QRScanner,
        Qr
    }
}
