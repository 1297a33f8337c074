/*
 * Carries a list of DBSchemeInfo storage records together with the time that list was last
 * updated.
 */
using OBMETRO.SmartcardSDK.Services.Storage.Models;
using System;
using System.Collections.Generic;

namespace OBMETRO.SmartcardSDK.Services.ManagementService
{
    internal class SchemesResponse
    {
        /// <summary>
        /// A value type, so it reads as DateTime.MinValue when never set instead of signalling a
        /// missing date with null.
        /// </summary>
        private DateTime dateLastUpdated;
        private List<DBSchemeInfo> schemes;

        public DateTime DateLastUpdated {
            get { return this.dateLastUpdated; }
            set { this.dateLastUpdated = value; }
        }
        
        public List<DBSchemeInfo> Schemes {
            get { return this.schemes; }
            set { this.schemes = value; }
        }

    }
}
