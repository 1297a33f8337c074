namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// V2 names the scheme by ION Global Scheme ID instead of scheme name.
    /// </summary>
    public class EnrolCardRequestV2
    {
        /// <summary>
        /// The ION Global Scheme ID.
        /// </summary>
        public string GlobalSchemeID { get; set; }

        /// <summary>
        /// The serial number/identifier of the card.
        /// </summary>
        public string SerialNumber { get; set; }
    }
}
