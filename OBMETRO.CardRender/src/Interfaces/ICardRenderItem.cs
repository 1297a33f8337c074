/*
 * Describes one element placed on a card face: its position and size, front or back face,
 * background flag, render type, font and alignment, the data field and conditions it draws from,
 * its colours and its draw order. FontSize, Thickness and RenderResourceId are nullable, so they
 * can be left unset.
 */
using System;

namespace OBMETRO.CardRender.Interfaces
{
    public interface ICardRenderItem
    {
        Guid Id { get; set; }

        string SchemeIdentifier { get; set; }

        string CardSchemeTypeName { get; set; }

        string Name { get; set; }

        bool IsFront { get; set; }

        bool IsBackground { get; set; }

        string RenderType { get; set; }

        Guid? RenderResourceId { get; set; }

        int X { get; set; }

        int Y { get; set; }

        int Width { get; set; }

        int Height { get; set; }

        string Font { get; set; }

        int? FontSize { get; set; }

        string FontStyles { get; set; }

        string VAlign { get; set; }

        string HAlign { get; set; }

        string DataField { get; set; }

        string DataConditions { get; set; }

        string Data { get; set; }

        string Colour { get; set; }

        string FillColour { get; set; }

        int DisplayOrder { get; set; }

        int? Thickness { get; set; }

        string Transparency { get; set; }
    }
}
