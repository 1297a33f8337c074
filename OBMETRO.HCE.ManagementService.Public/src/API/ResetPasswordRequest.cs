namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// Final step of the reset. The SessionID and email must match the earlier steps.
    /// </summary>
    public class ResetPasswordRequest
    {
        /// <summary>
        /// Email Address of the account we need to reset the request on.
        /// </summary>
        public string EmailAddress { get; set; }

        /// <summary>
        /// The PIN number that was sent to the user (either by SMS or EMAIL).
        /// </summary>
        public int PIN { get; set; }

        /// <summary>
        /// Session ID to be supplied when resetting the password, from app
        /// </summary>
        public string SessionID { get; set; }

        /// <summary>
        /// New password
        /// </summary>
        public string NewPassword { get; set; }
    }
}
