namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// Data is a JSON string that the caller parses itself.
    /// </summary>
    public class GetAppletDataResponse
    {
        /// <summary>
        /// Is this applet active for this card/user.
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// Any available data relating to the applet sent as JSON
        /// </summary>
        public string Data { get; set; }
    }
}
