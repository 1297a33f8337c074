using OBMETRO.CardRender.Interfaces;
using OBMETRO.CardRender.Transform.Enumerations;
using System;

/// <summary>
/// Mutable property bag behind the item-data interfaces; most interface members are write-only, so
/// this class is where they can be read back.
/// </summary>
internal sealed class RenderItemData : IRenderItemProperties, IRenderItemData, System.ICloneable
{
    private System.Guid id;

    private string name;

    private int x;

    private int y;

    private int height;

    private int width;

    private int fontSize;

    private string font;

    private bool isFront;

    private bool isBackground;

    private bool isVisible;

    private string renderType;

    private enumRenderItemHorizontalAlignment horizontalAlignment;

    private enumRenderItemVerticalAlignment verticalAlignment;

    private int displayOrder;

    private string colour;

    /// <summary>
    /// Each new instance gets a fresh Guid, so two items never share an id unless Id is set
    /// explicitly afterwards.
    /// </summary>
    public RenderItemData()
    {
        this.Id = System.Guid.NewGuid();
    }

    public System.Guid Id
    {
        get { return this.id; }
        set { this.id = value; }
    }

    public string Name
    {
        get { return this.name; }
        set { this.name = value; }
    }

    public int X
    {
        get { return this.x; }
        set { this.x = value; }
    }

    public int Y
    {
        get { return this.y; }
        set { this.y = value; }
    }

    public int Height
    {
        get { return this.height; }
        set { this.height = value; }
    }

    public int Width
    {
        get { return this.width; }
        set { this.width = value; }
    }

    public int FontSize
    {
        get { return this.fontSize; }
        set { this.fontSize = value; }
    }

    public string Font
    {
        get { return this.font; }
        set { this.font = value; }
    }

    public bool IsFront
    {
        get { return this.isFront; }
        set { this.isFront = value; }
    }

    public bool IsBackground
    {
        get { return this.isBackground; }
        set { this.isBackground = value; }
    }

    public bool IsVisible
    {
        get { return this.isVisible; }
        set { this.isVisible = value; }
    }

    public string RenderType
    {
        get { return this.renderType; }
        set { this.renderType = value; }
    }

    public enumRenderItemHorizontalAlignment HorizontalAlignment
    {
        get { return this.horizontalAlignment; }
        set { this.horizontalAlignment = value; }
    }

    public enumRenderItemVerticalAlignment VerticalAlignment
    {
        get { return this.verticalAlignment; }
        set { this.verticalAlignment = value; }
    }

    public int DisplayOrder
    {
        get { return this.displayOrder; }
        set { this.displayOrder = value; }
    }

    public string Colour
    {
        get { return this.colour; }
        set { this.colour = value; }
    }

    /// <summary>
    /// Shallow copy: the new object keeps the same Id, and strings are shared, not duplicated.
    /// </summary>
    public object Clone()
    {
        return this.MemberwiseClone();
    }
}
