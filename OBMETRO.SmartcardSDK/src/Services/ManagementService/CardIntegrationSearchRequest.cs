/*
 * Describes a card-integration search by card scheme id, integration id and a map of search field
 * names to values.
 */
using System.Collections.Generic;

namespace OBMETRO.SmartcardSDK.Services.ManagementService
{
    internal class CardIntegrationSearchRequest
    {
        private string cardSchemeId;
        private string integrationId;
        /// <summary>
        /// The dictionary is held by reference and may be null, so changes the caller makes to it
        /// after assignment show up in this request.
        /// </summary>
        private Dictionary<string, string> searchFields;

        public string CardSchemeId {
            get { return this.cardSchemeId; }
            set { this.cardSchemeId = value; }
        }
        
        public string IntegrationId {
            get { return this.integrationId; }
            set { this.integrationId = value; }
        }
        
        public Dictionary<string, string> SearchFields {
            get { return this.searchFields; }
            set { this.searchFields = value; }
        }

    }
}
