/*
 * Holds the response side of a conversation: an AID string, an optional sync plan Guid and the
 * SmartcardOperationResponse items.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace OBMETRO.SmartcardSDK.Services.ManagementService
{
    internal class SmartcardConversationResponse
    {
        private string aID;
        private Guid? syncPlan;
        private ICollection<SmartcardOperationResponse> operations = new List<SmartcardOperationResponse>();

        public string AID {
            get { return this.aID; }
            set { this.aID = value; }
        }
        
        public Guid? SyncPlan {
            get { return this.syncPlan; }
            set { this.syncPlan = value; }
        }
        
        /// <summary>
        /// The setter is private, so only this class can replace the collection, while
        /// [JsonProperty] lets Newtonsoft.Json use that private setter when deserializing. Outside
        /// code can still add to the collection, which starts empty.
        /// </summary>
        [JsonProperty]
        public ICollection<SmartcardOperationResponse> Operations {
            get { return this.operations; }
            private set { this.operations = value; }
        }

    }
}
