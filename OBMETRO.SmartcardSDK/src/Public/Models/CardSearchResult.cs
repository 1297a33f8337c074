using System.Collections.Generic;

namespace OBMETRO.SmartcardSDK.Public.Models
{
    /// <summary>
    /// Scheme barcode search result.
    /// </summary>
    public class CardSearchResult
    {
        /// <summary>
        /// Starts as an empty list, so "no results" reads as count 0 unless a caller assigns null.
        /// </summary>
        private List<CardData> searchResults = new List<CardData>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public CardSearchResult()
        {

        }

        /// <summary>
        /// Gets/sets the list of search results.
        /// </summary>
        public List<CardData> SearchResults
        {
            get => searchResults;
            set => searchResults = value;
        }
    }
}
