using System.Collections.Generic;

namespace OBMETRO.SmartcardSDK.Public.Models
{
    /// <summary>
    /// Barcode data related to this card scheme.
    /// </summary>
    public class CardDataScheme
    {
        /// <summary>
        /// Both members start null, so an empty scheme is not represented by an empty list.
        /// </summary>
        private string identifier;

        private List<CardDataBlock> dataBlocks;

        public CardDataScheme()
        {

        }

        /// <summary>
        /// Gets/sets the scheme identifier.
        /// </summary>
        public string Identifier
        {
            get => identifier;
            set => identifier = value;
        }

        /// <summary>
        /// Gets/sets data block(s) associated with this scheme (e.g. barcodes).
        /// </summary>
        public List<CardDataBlock> DataBlocks
        {
            // The returned list is the stored instance, not a copy.
            get => dataBlocks;
            set => dataBlocks = value;
        }
    }
}
