/*
 * Visitor over render model parts, with one overload for a single image data item and one each for
 * lists of item properties, image data and text data.
 */
using OBMETRO.CardRender.Interfaces;

interface IVisitor
{
    void Visit(IRenderImageData image);

    void Visit(System.Collections.Generic.List<IRenderItemProperties> renderItems);

    void Visit(System.Collections.Generic.List<IRenderImageData> images);

    void Visit(System.Collections.Generic.List<IRenderTextData> renderItems);
}
