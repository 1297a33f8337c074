/*
 * Defines callbacks for progress messages and for fetching a render image by its Guid.
 */
using OBMETRO.CardRender.Interfaces;
using System;

namespace OBMETRO.CardRender
{
    public delegate void RenderEvents(string progress);

    public delegate ICardRenderImage RenderImageResolver(Guid id);
}
