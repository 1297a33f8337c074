/// <summary>
/// Full set of settings for one text item: font, style flags, colour, alignment and text, all
/// write-only here.
/// </summary>
interface IRenderItemProperties : IRenderItemData, System.ICloneable
{
    string Font { set; }

    int FontSize { set; }

    bool IsItalic { set; }

    bool IsBold { set; }

    bool IsUnderlined { set; }

    string Colour { set; }

    OBMETRO.CardRender.Transform.Enumerations.enumRenderItemHorizontalAlignment HorizontalAlignment { set; }

    OBMETRO.CardRender.Transform.Enumerations.enumRenderItemVerticalAlignment VerticalAlignment { set; }

    string Text { set; }
}
