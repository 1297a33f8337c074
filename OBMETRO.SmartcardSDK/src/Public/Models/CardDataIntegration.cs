using System.Collections.Generic;

namespace OBMETRO.SmartcardSDK.Public.Models
{
    /// <summary>
    /// Data relating to scheme integration.
    /// </summary>
    public class CardDataIntegration
    {
        /// <summary>
        /// Identifier and DataBlocks default to null; an integration with no blocks may carry null
        /// rather than an empty list.
        /// </summary>
        private string identifier;

        private List<CardDataBlock> dataBlocks;

        public CardDataIntegration()
        {
        }

        /// <summary>
        /// Gets/sets the integration identifier.
        /// </summary>
        public string Identifier
        {
            get => identifier;
            set => identifier = value;
        }

        /// <summary>
        /// Gets/sets block data relating to this integration (e.g. barcode/data).
        /// </summary>
        public List<CardDataBlock> DataBlocks
        {
            get => dataBlocks;
            set => dataBlocks = value;
        }
    }
}
