/*
 * Returns swipe records plus a lastUpdated time, both as public fields rather than properties.
 */
using OBMETRO.HCE.ManagementService.Public.Models;
using System;
using System.Collections.Generic;

namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class GetSwipesResponse
    {
        public List<ClientSwipe> swipes;
        public DateTime lastUpdated;
    }
}
