namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// Second step of the reset. It must carry the same SessionID as the initialise step.
    /// </summary>
    public class ResetPasswordSendPINRequest
    {
        public string EmailAddress { get; set; }

        /// <summary>
        /// The session ID returned from the ResetPasswordInitialise
        /// </summary>
        public string SessionID { get; set; }

        /// <summary>
        /// the mobile ID chosen by the user
        /// </summary>
        public string MobileID { get; set; }

    }
}
