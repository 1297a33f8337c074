/*
 * Holds card search criteria: a list of scheme IDs and a string-to-string dictionary of search
 * fields. Both stay null until set and are kept by reference, not copied.
 */
using System.Collections.Generic;

namespace OBMETRO.SmartcardSDK.Public
{
    public class CardSearchParams
    {
        private List<string> _CardSchemes;
        private Dictionary<string, string> _SearchFields;
        public CardSearchParams()
        {
        }

        public List<string> CardSchemes
        {
            get
            {
                return _CardSchemes;
            }
            set
            {
                _CardSchemes = value;
            }
        }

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
