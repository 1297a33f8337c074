/*
 * A stored image record: a Guid id, a name, a description and its data held as a string.
 */
using System;

namespace OBMETRO.CardRender.Interfaces
{
    public interface ICardRenderImage
    {
        Guid Id { get; set; }

        string Name { get; set; }

        string Description { get; set; }

        string Data { get; set; }
    }
}
