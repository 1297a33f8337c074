using OBMETRO.HCE.ManagementService.Public.Models;
using System;
using System.Collections.Generic;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// The client must persist UpdateCheckTimeUTC and send it back as SchemeConfigLastUpdated.
    /// Otherwise later checks cannot tell what changed.
    /// </summary>
    public class GetAppConfigResponseV2
    {
        /// <summary>
        /// Scheme config is a list of schemes per user. Schemes are derived from the RenderPackGUID stored against the product record on ION. Each card product created must have a renderpackGUID associated, it is only rarely viable to have more than one product referencing the same core render pack.
        /// </summary>
        public List<SchemeInfo> SchemeInfo { get; set; }

        /// <summary>
        /// UTC date and time the server checked updates for, in UTC time. This value must be stored and passed back to the server next time the users update checks are performed to ensure the app is kept updated.
        /// </summary>
        public DateTime UpdateCheckTimeUTC { get; set; }

        /// <summary>
        /// Allows an in app campaign or message to be displayed to the user. Rows only need to be stored by client once and if a non-null value is present in this field, it should be displayed to the user after each login until they either acknowledge the message (which persists this state until this row changes) or until n number of rows have been shown (client defined counter).
        /// </summary>
        public string InAppMessageFromServer { get; set; }

        /// <summary>
        /// True will instruct the client to perform a refresh update on all its data - normally caused by SaaS administrators adding new schemes to a device that perhaps previously failed to see their BRARIVEL card for example.
        /// </summary>
        public bool RefreshAppData { get; set; }
    }
}
