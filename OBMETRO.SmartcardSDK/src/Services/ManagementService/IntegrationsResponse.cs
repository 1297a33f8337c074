/*
 * Carries a list of DBIntegrationInfo storage records together with the time that list was last
 * updated.
 */
using OBMETRO.SmartcardSDK.Services.Storage.Models;
using System;
using System.Collections.Generic;

namespace OBMETRO.SmartcardSDK.Services.ManagementService
{
    internal class IntegrationsResponse
    {
        private List<DBIntegrationInfo> integrations;
        /// <summary>
        /// Reads as DateTime.MinValue when never set, since a DateTime cannot be null.
        /// </summary>
        private DateTime dateLastUpdated;

        public List<DBIntegrationInfo> Integrations {
            get { return this.integrations; }
            set { this.integrations = value; }
        }
        
        public DateTime DateLastUpdated {
            get { return this.dateLastUpdated; }
            set { this.dateLastUpdated = value; }
        }

    }
}
