/*
 * Horizontal alignment for an item. NotSet is the zero value and so the default.
 */
namespace OBMETRO.CardRender.Transform.Enumerations
{
    public enum enumRenderItemHorizontalAlignment
    {
        NotSet,

        Left,

        Middle,

        Right
    }
}
