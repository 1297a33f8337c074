using OBMETRO.HCE.ManagementService.Public.Models;
using System;
using System.Collections.Generic;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    /// <summary>
    /// Device sync state. These are public fields, but Newtonsoft serialises them the same as
    /// properties.
    /// </summary>
    public class GetCardManifestResponse
    {
        /// <summary>
        /// Array of CardManifest for globalSchemeIDs - can be null (for example if the server does not hold any card Data for any scheme for this device). Please see comments in the CardManifest class for information on the function of this object
        /// </summary>
        public List<CardManifest> CardManifestList;

        /// <summary>
        /// PendingAction returned if the server wants the client to perform some form of action first
        /// </summary>
        public PendingAction PendingAction;

        /// <summary>
        /// UTC server DateTime, used to measure if the device's clock has travelled outside the threshold
        /// </summary>
        public DateTime ServerDateTimeUTC { get; set; }

        /// <summary>
        /// Warning threshold below which instructed the client to warn the member to return to the correct time.
        /// </summary>
        public long TimeWarningThresholdSeconds { get; set; }

    }
}
