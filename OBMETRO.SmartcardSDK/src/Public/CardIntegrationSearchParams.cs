/*
 * Holds the criteria for an integration search: a card scheme ID, an integration ID and a
 * string-to-string dictionary of search fields. Every property just stores and returns its backing
 * field, and each stays null until set.
 */
using System.Collections.Generic;

namespace OBMETRO.SmartcardSDK.Public
{
    public class CardIntegrationSearchParams
    {
        private string _CardSchemeId;
        private string _IntegrationId;
        private Dictionary<string, string> _SearchFields;
        public CardIntegrationSearchParams()
        {
        }

        public string CardSchemeId
        {
            get
            {
                return _CardSchemeId;
            }
            set
            {
                _CardSchemeId = value;
            }
        }

        public string IntegrationId
        {
            get
            {
                return _IntegrationId;
            }
            set
            {
                _IntegrationId = value;
            }
        }

        /// <summary>
        /// The dictionary is kept by reference, so a caller's later changes to it show through.
        /// </summary>
        public Dictionary<string, string> SearchFields
        {
            get
            {
                return _SearchFields;
            }
            set
            {
                _SearchFields = value;
            }
        }
    }
}
