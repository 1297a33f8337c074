/*
 * Wraps the single CardData result of a card-integration search, which stays null until set.
 */
using OBMETRO.SmartcardSDK.Public.Models;

namespace OBMETRO.SmartcardSDK.Services.ManagementService
{
    internal class CardIntegrationSearchResponse
    {
        private CardData searchResult;

        public CardData SearchResult {
            get { return this.searchResult; }
            set { this.searchResult = value; }
        }

    }
}
