/*
 * Holds an optional sync plan Guid and the ordered list of SmartcardOperation items that make up
 * one conversation.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace OBMETRO.SmartcardSDK.Services.ManagementService
{
    internal class SmartcardConversation
    {
        private Guid? syncPlan;
        private IList<SmartcardOperation> operations = new List<SmartcardOperation>();

        public Guid? SyncPlan {
            get { return this.syncPlan; }
            set { this.syncPlan = value; }
        }
        
        /// <summary>
        /// There is no public setter and the list starts empty, so callers add operations to it;
        /// only the private SetOperations swaps the whole list.
        /// </summary>
        [JsonProperty]
        public IList<SmartcardOperation> Operations {
            get { return this.operations; }
        }
        
        private void SetOperations(IList<SmartcardOperation> value) {
			this.operations = value;
		}

    }
}
