using System.Collections.Generic;

/// <summary>
/// One card face ready to draw: the card size and the converted items in drawing order.
/// </summary>
internal sealed class RenderModel
{
    public int Width { get; set; }

    public int Height { get; set; }

    /// <summary>
    /// ImageElement, ShapeElement or RenderItemData objects, lowest DisplayOrder first.
    /// </summary>
    public List<object> Items { get; } = new List<object>();
}
