/*
 * Holds the position, size, draw order, colours and line thickness of one bordered shape on a
 * card.
 */
using System;

namespace OBMETRO.CardRender.Elements;

internal sealed class ShapeElement : IRenderTextData, IRenderItemData, ICloneable
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public int X { get; set; }
    public int Y { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public int DisplayOrder { get; set; }
    public string Colour { get; set; }
    public string FillColour { get; set; }
    public int? Thickness { get; set; }

    /// <summary>
    /// Unlike ImageElement, Id is left as Guid.Empty here.
    /// </summary>
    public ShapeElement()
    {
    }

    public object Clone()
    {
        return MemberwiseClone();
    }
}
