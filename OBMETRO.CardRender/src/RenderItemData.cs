/*
 * Holds the settings of one text item as plain fields behind get/set properties, adding getters
 * where the interfaces it implements expose setters only. Each instance starts with a fresh Guid,
 * and Clone gives a field-by-field copy. Fields that are never set keep their defaults: zero for
 * numbers, false for flags and null for strings.
 */
using OBMETRO.CardRender.Interfaces;
using OBMETRO.CardRender.Transform.Enumerations;
using System;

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

    private bool isItalic;

    private bool isBold;

    private bool isUnderlined;

    private string colour;

    /// <summary>
    /// An unset alignment stays NotSet, because NotSet is each alignment enum's first member and
    /// therefore its zero value.
    /// </summary>
    private enumRenderItemHorizontalAlignment horizontalAlignment;

    private enumRenderItemVerticalAlignment verticalAlignment;

    private int displayOrder;

    private string text;

    public RenderItemData()
    {
        // Every new item gets a unique Id. A caller that sets Id afterwards replaces it.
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

    public bool IsItalic
    {
        get { return this.isItalic; }
        set { this.isItalic = value; }
    }

    public bool IsBold
    {
        get { return this.isBold; }
        set { this.isBold = value; }
    }

    public bool IsUnderlined
    {
        get { return this.isUnderlined; }
        set { this.isUnderlined = value; }
    }

    public string Colour
    {
        get { return this.colour; }
        set { this.colour = value; }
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

    public string Text
    {
        get { return this.text; }
        set { this.text = value; }
    }

    /// <summary>
    /// MemberwiseClone copies every field, Id included, so a clone has the same Id as its source
    /// until one of them is reassigned. The string fields point to the same immutable strings.
    /// </summary>
    public object Clone()
    {
        return this.MemberwiseClone();
    }
}
