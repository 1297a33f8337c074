/*
 * Lists the kinds of element a render item can draw on a card.
 */
namespace OBMETRO.CardRender.Transform.Enumerations
{
    public enum enumCardRenderItemType
    {
        TEXT,

        MULTI_TEXT,

        IMAGE,

        RECTANGLE,

        QR,

        RGBA_TEXT,

        BORDER
    }
}
