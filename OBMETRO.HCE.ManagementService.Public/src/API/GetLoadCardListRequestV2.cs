namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// V2 names the scheme by Global Scheme ID instead of the enum.
    /// </summary>
    public class GetLoadCardListRequestV2
    {
        /// <summary>
        /// The registration number of the member in ION. This value is the same as the registration number passed to the web service during enrolment.
        /// </summary>
        public string SchemeMemberNumber { get; set; }

        /// <summary>
        /// The ION Global Scheme ID.
        /// </summary>
        public string GlobalSchemeID { get; set; }

        /// <summary>
        /// QR IVKey for this card. Not all will require this rule, but that's okay.
        /// </summary>
        public string IVKey { get; set; }
    }
}
