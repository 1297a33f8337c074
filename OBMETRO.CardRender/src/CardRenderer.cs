/*
 * Renders one side of a card to bytes in two stages. RenderModelBuilder turns the card data and
 * render items into a model, fetching images through the resolver. CardDrawer.Draw then draws that
 * model with the options, and the same progress callback is handed to both stages.
 */
using OBMETRO.CardRender.Interfaces;
using System.Collections.Generic;

namespace OBMETRO.CardRender
{
    public static class CardRenderer
    {
        /// <param name="imageResolver">Callback resolving a render image id to an image object.</param>
        public static byte[] DrawCard(System.Collections.Generic.Dictionary<string, string> cardData, System.Collections.Generic.List<ICardRenderItem> renderItems, RenderImageResolver imageResolver, bool cardFront, RenderOptions options = null, RenderEvents progress = null)
        {
            var builder = new RenderModelBuilder(imageResolver);
            return CardDrawer.Draw(builder.Build(cardData, renderItems, cardFront, progress), options, progress);
        }
    }
}
