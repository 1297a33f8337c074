/*
 * Shared item settings: id, name and draw order are write-only, while position and size can be
 * both read and written.
 */
using System;

interface IRenderItemData : System.ICloneable
{
    Guid Id { set; }

    string Name { set; }

    int DisplayOrder { set; }

    int X { get; set; }

    int Y { get; set; }

    int Height { get; set; }

    int Width { get; set; }
}
