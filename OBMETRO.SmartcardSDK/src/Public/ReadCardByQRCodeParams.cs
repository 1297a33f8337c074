using OBMETRO.SmartcardSDK.Models;
using OBMETRO.SmartcardSDK.Public.Models;

namespace OBMETRO.SmartcardSDK.Public
{
    /// <summary>
    /// Parameter for <see cref="SmartcardSDK.ReadCardByQRCode(ReadCardByQRCodeParams, System.Threading.CancellationToken)"/>.
    /// </summary>
    public class ReadCardByQRCodeParams
    {
        /// <summary>
        /// Nothing enforces the "Required" note in the QRCodeString doc comment; a null or empty
        /// string is stored as given.
        /// </summary>
        private string qrCodeString;

        private CardReadInfo cardReadInfo;

        /// <summary>
        /// Defaults to false, so online mode applies unless a caller sets this flag.
        /// </summary>
        private bool forceOfflineMode;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ReadCardByQRCodeParams()
        {
        }

        /// <summary>
        /// Required. The local offline QR code string.
        /// </summary>
        public string QRCodeString
        {
            get
            {
                return qrCodeString;
            }
            set
            {
                qrCodeString = value;
            }
        }

        /// <summary>
        /// Optional. A reference to a card readers user defined <see cref="CardReadInfo"/> object which contains
        /// information about the card reader that is sent to the server for diagnostics purposes. That data is used to improve
        /// the quality of the service provided in future.
        /// </summary>
        public CardReadInfo CardReadInfo
        {
            get
            {
                // May be null because the value is optional.
                return cardReadInfo;
            }
            set
            {
                cardReadInfo = value;
            }
        }

        /// <summary>
        /// If true the service operating mode is forced to offline mode (if supported). Defaults to false. 
        /// </summary>
        public bool ForceOfflineMode
        {
            get => forceOfflineMode;
            set => forceOfflineMode = value;
        }
    }
}
