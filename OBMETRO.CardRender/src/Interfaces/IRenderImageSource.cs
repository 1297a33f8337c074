/*
 * Supplies a card render image, looked up by its Guid id.
 */
using System;

namespace OBMETRO.CardRender.Interfaces
{
    public interface IRenderImageSource
    {
        ICardRenderImage GetRenderImage(Guid id);
    }
}
