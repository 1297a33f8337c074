/*
 * Carries one static QR code string as a request for card data, passed through unchanged.
 */
namespace OBMETRO.SmartcardSDK.Services.ManagementService
{
    internal class GetCardDataFromStaticQRRequest
    {
        private string qRCode;

        public string QRCode {
            get { return this.qRCode; }
            set { this.qRCode = value; }
        }

    }
}
