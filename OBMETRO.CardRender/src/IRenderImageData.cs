/*
 * Write-only settings for an image item: its face, raw image bytes and render type.
 */
using System;

interface IRenderImageData : IRenderItemData, ICloneable
{
    bool IsFront { set; }

    byte[] Data { set; }

    string RenderType { set; }
}
