namespace OBMETRO.SmartcardSDK.Public.Models
{
    /// <summary>
    /// Id search result.
    /// </summary>
    public class CardIntegrationSearchResult
    {
        /// <summary>
        /// Starts as an empty CardData rather than null, but the setter accepts null.
        /// </summary>
        private CardData searchResult = new CardData();

        /// <summary>
        /// Constructor.
        /// </summary>
        public CardIntegrationSearchResult()
        {
        }

        /// <summary>
        /// Search result.
        /// </summary>
        public CardData SearchResult
        {
            get => searchResult;
            set => searchResult = value;
        }
    }
}
