/*
 * Item settings that add a colour, a readable fill colour and an optional thickness.
 */
using System;

interface IRenderTextData : IRenderItemData, ICloneable
{
    string Colour { set; }

    string FillColour { get; set; }

    int? Thickness { set; }
}
