/*
 * Holds the position, size, draw order and raw bytes of one image to be drawn on a card.
 */
using System;

namespace OBMETRO.CardRender.Elements;

internal sealed class ImageElement : IRenderImageData, IRenderItemData, ICloneable
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public int X { get; set; }
    public int Y { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public byte[] Data { get; set; }
    public int DisplayOrder { get; set; }
    public bool IsBackground { get; set; }
    public string Transparency { get; set; }
    public bool IsFront { get; set; }
    public string RenderType { get; set; }

    public ImageElement()
    {
        Id = Guid.NewGuid();
    }

    public object Clone()
    {
        // Shallow copy: the clone keeps the same Id and shares the same Data array.
        return MemberwiseClone();
    }
}
