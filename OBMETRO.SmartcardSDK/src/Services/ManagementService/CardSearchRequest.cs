/*
 * Describes a card search across a list of card scheme ids, filtered by a map of search field
 * names to values.
 */
using System.Collections.Generic;

namespace OBMETRO.SmartcardSDK.Services.ManagementService
{
    internal class CardSearchRequest
    {
        /// <summary>
        /// Both collections are held by reference and may be null; nothing here copies or checks
        /// them.
        /// </summary>
        private List<string> cardSchemes;
        private Dictionary<string, string> searchFields;

        public List<string> CardSchemes {
            get { return this.cardSchemes; }
            set { this.cardSchemes = value; }
        }
        
        public Dictionary<string, string> SearchFields {
            get { return this.searchFields; }
            set { this.searchFields = value; }
        }

    }
}
