namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// First step of the reset. The app creates the SessionID, and every later step and any
    /// cancellation must repeat it.
    /// </summary>
    public class ResetPasswordInitialiseRequest
    {
        /// <summary>
        /// Email Address of the account we need to reset the password for. The mobile app cannot
        /// store this as the user can type in any username and we don't store that client side.
        /// </summary>
        public string EmailAddress { get; set; }


        /// <summary>
        /// Remember this value!
        /// Session ID to be supplied when resetting the password, passed by the app.
        /// The reason we need this is the app may want to instruct the server to
        /// cancel the password reset request, and this token allows us to ensure
        /// we are cancelling the right request (or we could inform the app the
        /// request is not their's)
        /// </summary>
        public string SessionID { get; set; }
    }
}
