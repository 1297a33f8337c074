namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// V2 identifies the scheme by Global Scheme ID instead of the enum.
    /// </summary>
    public class GetCardDataRequestV2
    {
        /// <summary>
        /// The ION Global Scheme ID.
        /// </summary>
        public string GlobalSchemeID { get; set; }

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
