using OBMETRO.SmartcardSDK.Models;

namespace OBMETRO.SmartcardSDK.Public.Models
{
    /// <summary>
    /// The result of a call to <see cref="SmartcardSDK.ReadCardByQRCode(ReadCardByQRCodeParams, System.Threading.CancellationToken)"/>.
    /// </summary>
    public class ReadCardByQRCodeResult
    {
        /// <summary>
        /// Every member defaults to null, or to the enum's zero value for ResultCode. Read
        /// ResultCode first to know which of the others were populated.
        /// </summary>
        private CardData cardData;

        private string rejectedMessage;

        private string qrCodeString;

        private QRCodeMemberInfo qrCodeMemberInfo;

        /// <summary>
        /// The zero value of enumQRCodeResult is what an unset result reports.
        /// </summary>
        private enumQRCodeResult resultCode;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ReadCardByQRCodeResult()
        {
        }

        /// <summary>
        /// Container for card data.
        /// </summary>
        public CardData CardData
        {
            get => cardData;
            set => cardData = value;
        }

        /// <summary>
        /// Gets/sets the rejected reason message.
        /// </summary>
        public string RejectedMessage
        {
            // Null unless a rejection message was assigned.
            get => rejectedMessage;
            set => rejectedMessage = value;
        }

        /// <summary>
        /// Gets/sets the QR code string that was read from the card.
        /// </summary>
        public string QRCodeString
        {
            get => qrCodeString;
            set => qrCodeString = value;
        }

        /// <summary>
        /// Gets/sets the parsed QR code member info object.
        /// </summary>
        public QRCodeMemberInfo QRCodeMemberInfo
        {
            get => qrCodeMemberInfo;
            set => qrCodeMemberInfo = value;
        }

        /// <summary>
        /// Gets/sets the QR code error result code.
        /// </summary>
        public enumQRCodeResult ResultCode
        {
            get => resultCode;
            set => resultCode = value;
        }
    }
}
