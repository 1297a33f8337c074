/*
 * Turns one card layout item and a dictionary of field values into a drawable element, or into
 * null when the item should not be drawn. ConvertItem resolves the item type and applies the
 * item's data conditions. It then takes text or image content from the dictionary under the
 * lower-cased field name, or from the item itself. That content goes to a builder for a text,
 * image or border element. Stored images come through the injected resolver only when an image
 * item has no field name.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using OBMETRO.CardRender;
using OBMETRO.CardRender.Elements;
using OBMETRO.CardRender.Interfaces;
using OBMETRO.CardRender.Transform.Enumerations;

internal sealed class RenderItemConverter
{
    /// <summary>
    /// Delegate called with a resource id to load a stored image; a null result leaves the item
    /// undrawn.
    /// </summary>
    private RenderImageResolver imageResolver;

    public RenderItemConverter(RenderImageResolver imageResolver)
    {
        this.imageResolver = imageResolver;
    }

    public object ConvertItem(ICardRenderItem cardRenderItem, Dictionary<string, string> data)
    {
        if (cardRenderItem == null || data == null)
        {
            return null;
        }

        // Item types are parsed case-insensitively from the RenderType string; an unknown name
        // drops the item.
        enumCardRenderItemType? itemType = GetItemType(cardRenderItem.RenderType);

        if (itemType == null)
        {
            return null;
        }

        // Check the conditions for an object
        if (!ConditionEvaluator.CheckDataConditions(cardRenderItem.DataConditions, data))
        {
            return null;
        }

        switch (itemType.Value)
        {
            // We've got text
            case enumCardRenderItemType.RGBA_TEXT:
            case enumCardRenderItemType.MULTI_TEXT:

                string text = GetStringData(cardRenderItem, data, itemType.Value);

                // Missing or whitespace-only text drops the item, and so does an item with no
                // field name and no stored Data.
                if (string.IsNullOrWhiteSpace(text))
                {
                    return null;
                }

                text = ReplaceLineBreaks(text);

                return ConvertToTextRenderItem(cardRenderItem, text);
            // We've got Image data
            case enumCardRenderItemType.IMAGE:

                byte[] imageData = GetImageData(cardRenderItem, data);
                if (imageData == null)
                {
                    return null;
                }

                return ConvertToImageRenderItem(cardRenderItem, imageData);

            case enumCardRenderItemType.BORDER:
                return ConvertToBorderRenderItem(cardRenderItem);

            default:
                return null;
        }
    }

    private string ReplaceLineBreaks(string str)
    {
        if (str == null)
        {
            return null;
        }

        // Replaces the two-character sequence backslash-n with the platform newline; real newlines
        // are left as they are.
        return str.Replace(@"\n", Environment.NewLine);
    }

    private string GetStringData(ICardRenderItem item, Dictionary<string, string> data, enumCardRenderItemType itemType)
    {
        string field = item.DataField;
        string databaseData = item.Data;

        if (string.IsNullOrWhiteSpace(field))
        {
            // With no field name, the item's own Data is the text; null becomes empty, which
            // ConvertItem treats as nothing to draw.
            return databaseData ?? string.Empty;
        }

        string lookupData = field.ToLower();

        // A field name absent from the dictionary gives null rather than the stored Data, so the
        // item is skipped.
        if (!data.ContainsKey(lookupData))
        {
            return null;
        }

        return data[lookupData];
    }

    private byte[] GetImageData(ICardRenderItem item, Dictionary<string, string> data)
    {
        string field = item.DataField;

        if (string.IsNullOrWhiteSpace(field))
        {
            // Only images without a field name go to the resolver, so a stored image is loaded
            // only for those items.
            return GetImageDataFromDatabase(item.RenderResourceId);
        }

        field = field.ToLower();

        if (!data.ContainsKey(field))
        {
            return null;
        }

        // Dictionary image values must be Base64; invalid text makes Convert.FromBase64String
        // throw a FormatException out of ConvertItem.
        return Convert.FromBase64String(data[field]);
    }

    private enumCardRenderItemType? GetItemType(string itemType)
    {
        enumCardRenderItemType type;

        if (Enum.TryParse(itemType, true, out type))
        {
            return type;
        }

        return null;
    }

    private byte[] GetImageDataFromDatabase(Guid? imageId)
    {
        if (imageId.HasValue)
        {
            // We use the resolver pattern for databases to avoid doing expensive 
            // operations if they're not needed
            ICardRenderImage image = imageResolver(imageId.Value);

            if (image != null)
            {
                return Convert.FromBase64String(image.Data);
            }
        }

        return null;
    }

    private ImageElement ConvertToImageRenderItem(ICardRenderItem item, byte[] data)
    {
        if (data == null)
        {
            return null;
        }

        ImageElement image = new ImageElement();

        image.Name = item.Name;
        image.X = item.X;
        image.Y = item.Y;
        image.Width = item.Width;
        image.Height = item.Height;
        image.Data = data;
        image.DisplayOrder = item.DisplayOrder;
        image.IsBackground = item.IsBackground;
        image.Transparency = item.Transparency;

        return image;
    }

    private IRenderTextData ConvertToBorderRenderItem(ICardRenderItem item)
    {
        if (item == null)
        {
            return null;
        }

        ShapeElement renderItem = new ShapeElement();

        renderItem.Name = item.Name;
        renderItem.X = item.X;
        renderItem.Y = item.Y;
        renderItem.Width = item.Width;
        renderItem.Height = item.Height;
        renderItem.DisplayOrder = item.DisplayOrder;
        renderItem.Colour = item.Colour;
        renderItem.FillColour = item.FillColour;
        renderItem.Thickness = item.Thickness;

        return renderItem;
    }

    private RenderItemData ConvertToTextRenderItem(ICardRenderItem item, string data)
    {
        enumRenderItemHorizontalAlignment hAlign;

        // Alignment names parse case-insensitively; a missing or unknown name becomes NotSet.
        if (!Enum.TryParse(item.HAlign, true, out hAlign))
        {
            hAlign = enumRenderItemHorizontalAlignment.NotSet;
        }


        enumRenderItemVerticalAlignment vAlign;

        if (!Enum.TryParse(item.VAlign, true, out vAlign))
        {
            vAlign = enumRenderItemVerticalAlignment.NotSet;
        }


        // Styles are matched by substring on the lower-cased text, so "Bold Italic" sets both
        // flags.
        string fontStyle = item.FontStyles ?? string.Empty;

        fontStyle = fontStyle.ToLower();
        
        string processedData = data;

        if (item.RenderType == enumCardRenderItemType.MULTI_TEXT.ToString())
        {
            processedData = ConvertDataForWeirdFormats(processedData);
        }

        RenderItemData textItem = new RenderItemData()
        {
            Name = item.Name,
            X = item.X,
            Y = item.Y,
            Width = item.Width,
            Height = item.Height,
            Text = processedData ?? string.Empty,
            Colour = item.Colour ?? "black",
            Font = item.Font ?? "Arial",
            FontSize = item.FontSize ?? 16,
            IsBold = fontStyle.Contains("bold"),
            IsItalic = fontStyle.Contains("italic"),
            IsUnderlined = fontStyle.Contains("underline"),
            HorizontalAlignment = hAlign,
            VerticalAlignment = vAlign,
            DisplayOrder = item.DisplayOrder
        };

        // Case changes run after the defaults are applied; if both case words appear, uppercase
        // wins.
        if (fontStyle.Contains("uppercase"))
        {
            textItem.Text = textItem.Text.ToUpper();
        }
        else if (fontStyle.Contains("lowercase"))
        {
            textItem.Text = textItem.Text.ToLower();
        }

        return textItem;
    }

    private string ConvertDataForWeirdFormats(string data)
    {
        if (string.IsNullOrWhiteSpace(data))
        {
            return data;
        }

        // Literal backslash-n sequences become newlines here as well, so this step leaves text
        // that ConvertItem already processed unchanged.
        data = data.Replace(@"\n", Environment.NewLine);

        int indexOfFormatStart = data.IndexOf(@"{\rtf", StringComparison.Ordinal);
        int indexOfLastBit = data.IndexOf(@"ssssssssssssssssssssssssssssssssssss", StringComparison.Ordinal);

        // Trimming happens only when both markers are found and the end marker is at or after the
        // start; the result drops the first two characters of the start marker. For {\rtfAB
        // followed by the end marker at index 7, Substring(2, 5) gives rtfAB.
        if (indexOfLastBit >= indexOfFormatStart && indexOfFormatStart >= 0 &&  indexOfLastBit > 0)
        {
            data = data.Substring(indexOfFormatStart + 2, indexOfLastBit - (indexOfFormatStart + 2));
        }

        return data;
    }
}
