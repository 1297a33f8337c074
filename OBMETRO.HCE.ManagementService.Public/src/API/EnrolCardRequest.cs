namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// V1 enrolment, which names the scheme as free text.
    /// </summary>
    public class EnrolCardRequest
    {
        /// <summary>
        /// The card scheme, i.e. OPENDOORS
        /// </summary>
        public string SchemeName { get; set; }

        /// <summary>
        /// The serial number/identifier of the card.
        /// </summary>
        public string SerialNumber { get; set; }
    }
}
