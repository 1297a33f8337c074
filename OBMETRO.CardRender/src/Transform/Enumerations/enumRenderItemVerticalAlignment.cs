/*
 * Vertical alignment for an item. NotSet is the zero value and so the default.
 */
namespace OBMETRO.CardRender.Transform.Enumerations
{
    public enum enumRenderItemVerticalAlignment
    {
        NotSet,

        Top,

        Middle,

        Bottom
    }
}
