/// <summary>
/// Full set of settings for one item, including font, side, visibility and alignment, all
/// write-only here.
/// </summary>
interface IRenderItemProperties : IRenderItemData, System.ICloneable
{
    string Font { set; }

    int FontSize { set; }

    bool IsFront { set; }

    bool IsBackground { set; }

    bool IsVisible { set; }

    string RenderType { set; }

    OBMETRO.CardRender.Transform.Enumerations.enumRenderItemHorizontalAlignment HorizontalAlignment { set; }

    OBMETRO.CardRender.Transform.Enumerations.enumRenderItemVerticalAlignment VerticalAlignment { set; }

    string Colour { set; }
}
