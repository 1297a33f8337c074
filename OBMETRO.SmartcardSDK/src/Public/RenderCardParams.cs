using System.Collections.Generic;
using OBMETRO.SmartcardSDK.Models;

namespace OBMETRO.SmartcardSDK.Public
{
    /// <summary>
    /// Parameter for rendering a loyalty card barcode using <see cref="SmartcardSDK.RenderCard(RenderCardParams)"/>.
    /// </summary>
    public class RenderCardParams
    {
        /// <summary>
        /// All three members default to null. RoundingParams is optional; nothing here checks
        /// SchemeId or the map.
        /// </summary>
        private string schemeId;

        /// <summary>
        /// Keys and values are stored as given. The usual Dictionary rules apply: duplicate keys
        /// are rejected and null keys throw.
        /// </summary>
        private Dictionary<string, string> renderCardDataMap;

        private CardRenderRoundingParams roundingParams;

        /// <summary>
        /// Constructor.
        /// </summary>
        public RenderCardParams()
        {

        }

        /// <summary>
        /// Gets/sets the scheme identifier.
        /// </summary>
        public string SchemeId
        {
            get => schemeId;
            set => schemeId = value;
        }

        /// <summary>
        /// Gets/sets the card data to render.
        /// </summary>
        public Dictionary<string, string> RenderCardDataMap
        {
            get => renderCardDataMap;
            // The caller's dictionary is stored by reference, so mutating it afterwards changes
            // what gets rendered.
            set => renderCardDataMap = value;
        }

        /// <summary>
        /// Gets/sets the optional card rounded corner params.
        /// </summary>
        public CardRenderRoundingParams RoundingParams
        {
            get => roundingParams;
            set => roundingParams = value;
        }
    }
}
