/*
 * Draw paints every item of a render model onto one shared SkiaSharp canvas and returns the card
 * as PNG bytes. It walks the model's items in list order and hands each one to DrawImage,
 * DrawShape or DrawText by its type, so later items paint over earlier ones. Shapes and text
 * resolve their colours through ParseColour.
 */
using System;
using System.Reflection;
using OBMETRO.CardRender;
using OBMETRO.CardRender.Elements;
using OBMETRO.CardRender.Transform.Enumerations;
using SkiaSharp;

/// <summary>
/// Draws a render model onto a transparent card-sized canvas with SkiaSharp and encodes it as PNG.
/// </summary>
internal static class CardDrawer
{
    /// <summary>
    /// Returns null when the model has no size (no layout items). With a CornerRadius the card is
    /// clipped to a rounded rectangle, leaving the corners transparent.
    /// </summary>
    public static byte[] Draw(RenderModel model, RenderOptions options, RenderEvents progress)
    {
        // An empty model gives null, not a blank PNG, and no bitmap is allocated;
        // RenderModelBuilder.Build returns such a model when it gets no layout items.
        if (model == null || model.Width <= 0 || model.Height <= 0)
        {
            return null;
        }

        using (SKBitmap bitmap = new SKBitmap(new SKImageInfo(model.Width, model.Height, SKColorType.Rgba8888, SKAlphaType.Premul)))
        using (SKCanvas canvas = new SKCanvas(bitmap))
        {
            // Clearing to transparent keeps every unpainted pixel at alpha 0 in the encoded PNG.
            canvas.Clear(SKColors.Transparent);

            if (options != null && options.CornerRadius > 0)
            {
                // The clip is set before anything is drawn, so every item is cut to the rounded
                // card, and anti-aliasing softens the curved edge.
                canvas.ClipRoundRect(new SKRoundRect(new SKRect(0, 0, model.Width, model.Height), options.CornerRadius, options.CornerRadius), SKClipOperation.Intersect, true);
            }

            // The types are tested in this order, and an item matching none of them is skipped
            // without a report.
            foreach (object item in model.Items)
            {
                if (item is ImageElement image)
                {
                    DrawImage(canvas, image, progress);
                }
                else if (item is ShapeElement shape)
                {
                    DrawShape(canvas, shape);
                }
                else if (item is RenderItemData text)
                {
                    DrawText(canvas, text);
                }
            }

            // Flush makes sure all pending drawing has reached the bitmap before it is turned into
            // an image.
            canvas.Flush();

            using (SKImage result = SKImage.FromBitmap(bitmap))
            using (SKData data = result.Encode(SKEncodedImageFormat.Png, 100))
            {
                // ToArray copies the bytes out before the SKData, image, canvas and bitmap are
                // disposed by their using blocks.
                return data.ToArray();
            }
        }
    }

    /// <summary>
    /// The image is scaled into the item's box; an item without a size keeps the image's own size.
    /// </summary>
    private static void DrawImage(SKCanvas canvas, ImageElement image, RenderEvents progress)
    {
        using (SKBitmap source = SKBitmap.Decode(image.Data))
        {
            if (source == null)
            {
                // A failed decode is reported and the item skipped, so one bad image does not stop
                // the rest of the card.
                ProgressReporter.Report(progress, string.Format("Image item {0} could not be decoded", image.Name));
                return;
            }

            // Width and height fall back separately, so the aspect ratio is not kept: a 120x80
            // image in an item 60 wide and 0 high is drawn 60x80.
            int width = image.Width > 0 ? image.Width : source.Width;
            int height = image.Height > 0 ? image.Height : source.Height;

            using (SKImage skImage = SKImage.FromBitmap(source))
            {
                canvas.DrawImage(skImage, SKRect.Create(image.X, image.Y, width, height), new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear));
            }
        }
    }

    /// <summary>
    /// Fills the box with FillColour when one is given, then strokes it in Colour, Thickness wide
    /// (1 when not set).
    /// </summary>
    private static void DrawShape(SKCanvas canvas, ShapeElement shape)
    {
        SKRect rect = SKRect.Create(shape.X, shape.Y, shape.Width, shape.Height);

        // The fill goes first so the stroke is painted on top of it.
        if (!string.IsNullOrWhiteSpace(shape.FillColour))
        {
            using (SKPaint fill = new SKPaint { Color = ParseColour(shape.FillColour), Style = SKPaintStyle.Fill, IsAntialias = true })
            {
                canvas.DrawRect(rect, fill);
            }
        }

        // A null Thickness means 1, while 0 or less draws no outline at all.
        int thickness = shape.Thickness ?? 1;

        // A stroke is centred on its path, so thickness 4 on a 100x50 box at 0,0 strokes the
        // rectangle from 2,2 to 98,48.
        if (thickness > 0)
        {
            // The stroke is kept inside the box.
            rect.Inflate(-thickness / 2f, -thickness / 2f);

            using (SKPaint stroke = new SKPaint { Color = ParseColour(shape.Colour), Style = SKPaintStyle.Stroke, StrokeWidth = thickness, IsAntialias = true })
            {
                canvas.DrawRect(rect, stroke);
            }
        }
    }

    /// <summary>
    /// Each line is placed in the item's box by the alignments; NotSet means left and top.
    /// </summary>
    private static void DrawText(SKCanvas canvas, RenderItemData item)
    {
        SKFontStyle style = new SKFontStyle(
            item.IsBold ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal,
            SKFontStyleWidth.Normal,
            item.IsItalic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright);

        // A null typeface from the family lookup falls back to the default typeface.
        using (SKTypeface typeface = SKTypeface.FromFamilyName(item.Font, style) ?? SKTypeface.Default)
        using (SKFont font = new SKFont(typeface, item.FontSize))
        using (SKPaint paint = new SKPaint { Color = ParseColour(item.Colour), IsAntialias = true })
        {
            // Normalising CRLF first keeps a stray carriage return off each line, and null text
            // becomes one empty line.
            string[] lines = (item.Text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
            SKFontMetrics metrics = font.Metrics;
            float lineHeight = font.Spacing;
            // For example, three lines with a spacing of 20 make a block 60 high.
            float blockHeight = lineHeight * lines.Length;
            float top = item.Y;

            if (item.VerticalAlignment == enumRenderItemVerticalAlignment.Middle)
            {
                // In a box 100 high a 60-high block starts 20 below Y; a block taller than the box
                // starts above it.
                top = item.Y + (item.Height - blockHeight) / 2;
            }
            else if (item.VerticalAlignment == enumRenderItemVerticalAlignment.Bottom)
            {
                // With the same numbers, the block starts 40 below Y.
                top = item.Y + item.Height - blockHeight;
            }

            for (int i = 0; i < lines.Length; i++)
            {
                // Each line is measured and aligned on its own, so lines of different lengths
                // centre or right-align independently.
                float lineWidth = font.MeasureText(lines[i], paint);
                float x = item.X;

                if (item.HorizontalAlignment == enumRenderItemHorizontalAlignment.Middle)
                {
                    x = item.X + (item.Width - lineWidth) / 2;
                }
                else if (item.HorizontalAlignment == enumRenderItemHorizontalAlignment.Right)
                {
                    x = item.X + item.Width - lineWidth;
                }

                // Skia's Ascent is negative, so subtracting it moves down from the line's top to
                // its baseline: top 10, ascent -15, second line at spacing 20 gives baseline 45.
                float baseline = top + i * lineHeight - metrics.Ascent;

                // Left alignment is used because x already holds the aligned position.
                canvas.DrawText(lines[i], x, baseline, SKTextAlign.Left, font, paint);

                if (item.IsUnderlined)
                {
                    // Without font metrics, a size of 30 puts the underline 3 below the baseline
                    // and makes it max(1, 2) = 2 thick.
                    float position = metrics.UnderlinePosition ?? font.Size / 10f;
                    float thickness = metrics.UnderlineThickness ?? Math.Max(1f, font.Size / 15f);

                    using (SKPaint underline = new SKPaint { Color = paint.Color, StrokeWidth = thickness, IsAntialias = true })
                    {
                        canvas.DrawLine(x, baseline + position, x + lineWidth, baseline + position, underline);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads "#RRGGBB" / "#AARRGGBB" hex, "r,g,b" or "r,g,b,a" numbers, or a colour name such as
    /// "black"; anything else gives black.
    /// </summary>
    private static SKColor ParseColour(string colour)
    {
        if (string.IsNullOrWhiteSpace(colour))
        {
            return SKColors.Black;
        }

        colour = colour.Trim();

        SKColor parsed;

        // Hex forms are tried first, and the comma and name forms are only reached when this parse
        // fails.
        if (SKColor.TryParse(colour, out parsed))
        {
            return parsed;
        }

        string[] parts = colour.Split(',');
        // Alpha starts at 255, so "10,20,30" gives an opaque colour (10,20,30,255).
        byte[] values = new byte[4] { 0, 0, 0, 255 };

        if (parts.Length == 3 || parts.Length == 4)
        {
            bool valid = true;

            for (int i = 0; i < parts.Length; i++)
            {
                // The loop keeps going after a failure, but one part outside 0 to 255 or not a
                // number, such as "300", makes the whole value invalid and falls through to the
                // name lookup.
                valid &= byte.TryParse(parts[i].Trim(), out values[i]);
            }

            if (valid)
            {
                return new SKColor(values[0], values[1], values[2], values[3]);
            }
        }

        // Names are matched case-insensitively against SKColors' public static fields, so "RED"
        // and "red" both find SKColors.Red.
        FieldInfo named = typeof(SKColors).GetField(colour, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);

        // An unknown name gives black, the same as blank input.
        return named != null ? (SKColor)named.GetValue(null) : SKColors.Black;
    }
}
