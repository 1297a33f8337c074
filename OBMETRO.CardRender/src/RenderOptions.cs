/*
 * Carries drawing options passed to the card drawer, holding only a corner radius, which is zero
 * unless set.
 */
namespace OBMETRO.CardRender
{
    public class RenderOptions
    {
        private int cornerRadius;

        public int CornerRadius
        {
            get { return this.cornerRadius; }
            set { this.cornerRadius = value; }
        }
    }
}
