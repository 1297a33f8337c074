namespace OBMETRO.SmartcardSDK.Public
{
    /// <summary>
    /// The result of a call to <see cref="SmartcardSDK.RenderCard(RenderCardParams)"/> containing the
    /// card front and back barcode/render as PNG byte array values.
    /// </summary>
    public class RenderCardResult
    {
        /// <summary>
        /// Both arrays default to null, for example when no back image was produced.
        /// </summary>
        private byte[] cardFront;

        private byte[] cardBack;

        /// <summary>
        /// Constructor.
        /// </summary>
        public RenderCardResult()
        {

        }

        /// <summary>
        /// Gets the rendered scheme barcode as a PNG byte stream.
        /// </summary>
        public byte[] CardFront
        {
            // The array reference is shared; writing into it alters the stored image bytes.
            get => cardFront;
            set => cardFront = value;
        }

        /// <summary>
        /// Gets the rendered card back barcode as a PNG byte stream.
        /// </summary>
        public byte[] CardBack
        {
            get => cardBack;
            set => cardBack = value;
        }
    }
}
