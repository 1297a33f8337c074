/*
 * Draws both sides of a card from one data map and one list of render elements, using the
 * ImageResolver member for images. The front and back calls share the same item list and options
 * and differ only in the side flag. Each call reports render errors to the caller's task events
 * under GetCardRenderData, so an error does not say which side raised it.
 */
using System.Collections.Generic;
using System.Linq;
using OBMETRO.CardRender;
using OBMETRO.CardRender.Elements;
using OBMETRO.CardRender.Interfaces;
using OBMETRO.SmartcardSDK.Public;
using OBMETRO.SmartcardSDK.Services;
using OBMETRO.SmartcardSDK.Services.Storage;
using OBMETRO.SmartcardSDK.Services.Storage.Models;

namespace OBMETRO.SmartcardSDK.CardRender
{
    /// <summary>
    /// Simple processor that renders the issuer's cards
    /// </summary>
    internal partial class CardRenderProcessor
    {
        private LocalStorage _localStorage;
        private MSDataServices _msDataServices;
        public CardRenderProcessor(LocalStorage localStorage, MSDataServices msDataServices)
        {
            _localStorage = localStorage;
            _msDataServices = msDataServices;

        }

        

        public RenderCardResult RenderCard(RenderCardParams renderParams,List<RenderElement> elements, SmartcardClient.TaskEvents taskEventCallback)
        {
            // Copies the elements into a new list typed as the renderer's item interface; a null
            // list throws here before any drawing.
            List<ICardRenderItem> Items=elements.ToList<ICardRenderItem>();
            // Without rounding parameters the renderer gets null options rather than a zero
            // radius.
            RenderOptions options = renderParams.RoundingParams != null ? new RenderOptions() { CornerRadius = renderParams.RoundingParams.CornerRadius } : null;
            RenderCardResult result=new RenderCardResult();
            result.CardFront = OBMETRO.CardRender.CardRenderer.DrawCard(renderParams.RenderCardDataMap, Items, ImageResolver, true,options,
                 new RenderEvents(error => { taskEventCallback.Error(PrimitiveTask.GetCardRenderData,error); }));;
            result.CardBack = OBMETRO.CardRender.CardRenderer.DrawCard(renderParams.RenderCardDataMap, Items, ImageResolver, false,options,
                 new RenderEvents(error => { taskEventCallback.Error(PrimitiveTask.GetCardRenderData,error); }));
            return result;

        }
    }
}
