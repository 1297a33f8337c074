/*
 * Holds the corner radius for card rendering; the constructor sets it through the property, and
 * any int value is stored as given.
 */
namespace OBMETRO.SmartcardSDK.Public
{
    public class CardRenderRoundingParams
    {
        private int _CornerRadius;
        public CardRenderRoundingParams(int cornerRadius)
        {
            CornerRadius = cornerRadius;
        }

        public int CornerRadius {
            get {
                return _CornerRadius;
            }
            set {
                _CornerRadius = value;
            }
        }
    }
}
