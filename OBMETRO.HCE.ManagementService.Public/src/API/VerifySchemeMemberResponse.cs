namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// V1 of VerifySchemeMember. Not recommended for production use with clients - but consumed by the 
    /// ION implementation for the time being, whilst ion switches to V2 of the API.
    /// </summary>
    public class VerifySchemeMemberResponse
    {
        /// <summary>
        /// Has no missing value list, so the client cannot take part in the multi-step loop with
        /// this version.
        /// </summary>
        public bool Success { get; set; }
        public string FailureReason { get; set; }
        public bool IsVerified { get; set; }
    }
}
