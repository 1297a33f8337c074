using System;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// Null asks for all swipes instead of only those since a time.
    /// </summary>
    public class GetSwipesRequest
    {
        /// <summary>
        /// Timestamp when last updated. If value is null or empty, not returned.
        /// </summary>
        public DateTime? lastUpdated { get; set; }
    }
}
