/*
 * Holds a server hello answer: the server time, a maintenance flag with its expected completion
 * time, and a public key string.
 */
using System;

namespace OBMETRO.SmartcardSDK.Services.ManagementService
{
    internal class HelloResponse
    {
        private DateTime serverTime;
        private bool underMaintenance;
        /// <summary>
        /// DateTime is a value type, so when never set this holds DateTime.MinValue rather than
        /// null; check UnderMaintenance before relying on it.
        /// </summary>
        private DateTime maintenanceCompletionTime;
        private string publickey;

        public DateTime ServerTime {
            get { return this.serverTime; }
            set { this.serverTime = value; }
        }
        
        public bool UnderMaintenance {
            get { return this.underMaintenance; }
            set { this.underMaintenance = value; }
        }
        
        public DateTime MaintenanceCompletionTime {
            get { return this.maintenanceCompletionTime; }
            set { this.maintenanceCompletionTime = value; }
        }
        
        public string Publickey {
            get { return this.publickey; }
            set { this.publickey = value; }
        }

    }
}
