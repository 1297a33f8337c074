using OBMETRO.HCE.ManagementService.Public.Enumerations;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// V1 card data request. The scheme is a number here, because there is no converter.
    /// </summary>
    public class GetCardDataRequest
    {
        /// <summary>
        /// The card scheme, i.e. OPENDOORS
        /// </summary>
        public enumCardScheme? CardScheme { get; set; }

        /// <summary>
        /// The serial number/identifier of the card.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// QR IVKey for this card. Not all will require this rule, but that's okay.
        /// </summary>
        public string IVKey { get; set; }
    }
}
