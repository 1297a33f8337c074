using System;
using System.Collections.Generic;
using System.Linq;
using OBMETRO.CardRender;
using OBMETRO.CardRender.Interfaces;

/// <summary>
/// Builds the render model of one card face from the layout items and the record's fields.
/// </summary>
internal sealed class RenderModelBuilder
{
    private readonly RenderItemConverter converter;

    public RenderModelBuilder(RenderImageResolver imageResolver)
    {
        this.converter = new RenderItemConverter(imageResolver);
    }

    /// <summary>
    /// The card size is the extent of all layout items, front and back, so both faces come out the
    /// same size. Only items of the requested face are converted, in DisplayOrder; items the
    /// converter drops (null) are left out.
    /// </summary>
    public RenderModel Build(Dictionary<string, string> cardData, List<ICardRenderItem> renderItems, bool cardFront, RenderEvents progress)
    {
        RenderModel model = new RenderModel();

        if (renderItems == null)
        {
            return model;
        }

        List<ICardRenderItem> items = renderItems.Where(i => i != null).ToList();

        foreach (ICardRenderItem item in items)
        {
            model.Width = Math.Max(model.Width, item.X + item.Width);
            model.Height = Math.Max(model.Height, item.Y + item.Height);
        }

        foreach (ICardRenderItem item in items.Where(i => i.IsFront == cardFront).OrderBy(i => i.DisplayOrder))
        {
            object converted = converter.ConvertItem(item, cardData);

            if (converted != null)
            {
                model.Items.Add(converted);
            }
        }

        return model;
    }
}
