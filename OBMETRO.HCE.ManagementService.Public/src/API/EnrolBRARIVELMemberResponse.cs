namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// Reports whether the enrolment succeeded.
    /// </summary>
    public class EnrolBRARIVELMemberResponse
    {
        /// <summary>
        /// True if the user was correctly enrolled for a BRARIVEL card for the given device/app installation
        /// </summary>
        public bool success { get; set; }
    }
}
