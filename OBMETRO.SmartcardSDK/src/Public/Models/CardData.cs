using System.Collections.Generic;

namespace OBMETRO.SmartcardSDK.Public.Models
{
    /// <summary>
    /// Contains data about a loyalty card.
    /// </summary>
    public class CardData
    {
        /// <summary>
        /// Both members start null; callers must null-check before reading Scheme or Integrations.
        /// </summary>
        private CardDataScheme scheme;

        private List<CardDataIntegration> integrations;

        public CardData()
        {
        }

        /// <summary>
        /// Gets/sets card data relating to a scheme barcode.
        /// </summary>
        public CardDataScheme Scheme
        {
            get => scheme;
            set => scheme = value;
        }

        /// <summary>
        /// Gets/sets card data for any integrations associated with a scheme.
        /// </summary>
        public List<CardDataIntegration> Integrations
        {
            // The list reference is stored and returned as-is, so changes made through it are
            // visible to every holder of this object.
            get => integrations;
            set => integrations = value;
        }
    }
}
