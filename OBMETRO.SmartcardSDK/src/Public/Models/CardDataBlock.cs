using System;

namespace OBMETRO.SmartcardSDK.Public.Models
{
    /// <summary>
    /// A single scheme/integration barcode or data block.
    /// </summary>
    public class CardDataBlock
    {
        /// <summary>
        /// Defaults to 0, so a block whose index was never set cannot be told apart from the first
        /// block.
        /// </summary>
        private int index;
        
        private string type;

        private string data;

        public CardDataBlock()
        {
        }

        /// <summary>
        /// Gets/sets the block index.
        /// </summary>
        public int Index
        {
            get => index; 
            set => index = value;
        }

        /// <summary>
        /// Gets/sets the type of block (e.g. 'QR', 'CODE128A' etc)
        /// </summary>
        public string Type
        {
            // A free-form string with no check against a known set of types.
            get => type;
            set => type = value;
        }

        /// <summary>
        /// Gets/sets the D&amp;D block data.
        /// </summary>
        public string Data
        {
            get => data;
            set => data = value;
        }
    }
}
