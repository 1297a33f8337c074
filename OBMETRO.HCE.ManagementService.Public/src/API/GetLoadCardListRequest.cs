using OBMETRO.HCE.ManagementService.Public.Enumerations;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// V1. The scheme is a nullable enum sent as a number.
    /// </summary>
    public class GetLoadCardListRequest
    {
        /// <summary>
        /// The users registration number (typically printed directly on the card)
        /// </summary>
        public string RegistrationNumber { get; set; }

        /// <summary>
        /// The card scheme, i.e. OPENDOORS
        /// </summary>
        public enumCardScheme? SchemeName { get; set; }

        /// <summary>
        /// QR IVKey for this card. Not all will require this rule, but that's okay.
        /// </summary>
        public string IVKey { get; set; }
    }
}
