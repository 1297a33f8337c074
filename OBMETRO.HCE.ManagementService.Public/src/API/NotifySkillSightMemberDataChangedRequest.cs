using OBMETRO.HCE.ManagementService.Public.Enumerations;
using OBMETRO.HCE.ManagementService.Public.Models;
using System.Collections.Generic;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// Tells the service which members' training data changed. The event is sent as a number.
    /// </summary>
    public class NotifySkillSightMemberDataChangedRequest
    {
        public List<SchemeMember> schemeMembers { get; set; }
        /// <summary>
        /// A coded string indicating the nature of the events.
        /// </summary>
        public enumSkillSightMemberDataChangedEvent? memberDataChangedEvent { get; set; }
        /// <summary>
        /// E.g. The unique Course or Assessment name, the provider name etc.
        /// </summary>
        public string affectedEntityName { get; set; }
    }
}
