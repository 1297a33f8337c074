/*
 * Tests of the card drawing: each test builds render items and a data dictionary in memory, calls
 * CardRenderer.DrawCard (or a condition class directly), decodes the returned PNG with SkiaSharp
 * and checks the colour or alpha of chosen pixels. Item and Resource are plain property holders
 * implementing the render interfaces. SolidPng supplies the base64 image data that image items
 * draw, and CountPixels tallies matching pixels in a rectangle. No state is shared between tests.
 */
using System;
using System.Collections.Generic;
using OBMETRO.CardRender;
using OBMETRO.CardRender.Interfaces;
using SkiaSharp;
using Xunit;

namespace Security.Tests
{
    public class CardRenderTests
    {
        private class Item : ICardRenderItem
        {
            public Guid Id { get; set; }
            public string SchemeIdentifier { get; set; }
            public string CardSchemeTypeName { get; set; }
            public string Name { get; set; }
            public bool IsFront { get; set; }
            public bool IsBackground { get; set; }
            public string RenderType { get; set; }
            public Guid? RenderResourceId { get; set; }
            public int X { get; set; }
            public int Y { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
            public string Font { get; set; }
            public int? FontSize { get; set; }
            public string FontStyles { get; set; }
            public string VAlign { get; set; }
            public string HAlign { get; set; }
            public string DataField { get; set; }
            public string DataConditions { get; set; }
            public string Data { get; set; }
            public string Colour { get; set; }
            public string FillColour { get; set; }
            public int DisplayOrder { get; set; }
            public int? Thickness { get; set; }
            public string Transparency { get; set; }
        }

        private class Resource : ICardRenderImage
        {
            public Guid Id { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public string Data { get; set; }
        }

        /// <summary>
        /// Returns base64 of an 8×8 PNG filled with one colour; the tests read pixels well inside
        /// larger items, so they expect the image to be drawn over the item's whole box.
        /// </summary>
        private static string SolidPng(SKColor colour)
        {
            using (SKBitmap bitmap = new SKBitmap(8, 8))
            {
                bitmap.Erase(colour);
                using (SKData data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                {
                    return Convert.ToBase64String(data.ToArray());
                }
            }
        }

        /// <summary>
        /// Square image item whose picture comes either from the data field named by field or from
        /// the resource id.
        /// </summary>
        private static Item Image(bool front, int x, int y, int size, string field = null, Guid? resource = null)
        {
            return new Item { Name = "img", RenderType = "image", IsFront = front, X = x, Y = y, Width = size, Height = size, DataField = field, RenderResourceId = resource };
        }

        /// <summary>
        /// Right and Bottom are exclusive, so a 10..190 by 10..50 rectangle checks 180×40 pixels.
        /// </summary>
        private static int CountPixels(SKBitmap bitmap, SKRectI area, Func<SKColor, bool> test)
        {
            int count = 0;
            for (int x = area.Left; x < area.Right; x++)
            {
                for (int y = area.Top; y < area.Bottom; y++)
                {
                    if (test(bitmap.GetPixel(x, y)))
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        [Fact]
        public void DrawCard_DrawsTheFaceItemsOfTheFrontOnly()
        {
            Guid backId = Guid.NewGuid();
            // The keys are lower case while the items name "Name" and "Photo", so the red check
            // below expects field lookup to ignore case.
            var data = new Dictionary<string, string> { { "name", "JOHN SMITH" }, { "photo", SolidPng(SKColors.Red) } };
            var items = new List<ICardRenderItem>
            {
                new Item { Name = "name", RenderType = "RGBA_TEXT", IsFront = true, X = 10, Y = 10, Width = 180, Height = 40, DataField = "Name", Colour = "#0000FF", FontSize = 24, FontStyles = "Bold" },
                Image(true, 120, 60, 40, field: "Photo"),
                Image(false, 20, 60, 40, resource: backId),
            };
            // Only the back image's id resolves; any other id gives null.
            ICardRenderImage Resolver(Guid id) => id == backId ? new Resource { Id = id, Data = SolidPng(SKColors.Lime) } : null;

            byte[] png = CardRenderer.DrawCard(data, items, Resolver, true);

            using (SKBitmap bitmap = SKBitmap.Decode(png))
            {
                // 190 is the text item's right edge (10+180) and 100 the image items' bottom
                // (60+40).
                Assert.Equal(190, bitmap.Width);
                Assert.Equal(100, bitmap.Height);
                Assert.Equal(SKColors.Red, bitmap.GetPixel(140, 80));
                // More than 50 opaque bluish pixels in the text box show the name was drawn in
                // #0000FF.
                Assert.True(CountPixels(bitmap, new SKRectI(10, 10, 190, 50), c => c.Blue > 128 && c.Red < 100 && c.Alpha > 128) > 50);
                // The back image's box stays fully transparent on the front.
                Assert.Equal(0, CountPixels(bitmap, new SKRectI(20, 60, 60, 100), c => c.Alpha != 0));
            }

            using (SKBitmap back = SKBitmap.Decode(CardRenderer.DrawCard(data, items, Resolver, false)))
            {
                Assert.Equal(SKColors.Lime, back.GetPixel(40, 80));
                // The top 55 rows hold the front's text box (10..50), which must be empty on the
                // back.
                Assert.Equal(0, CountPixels(back, new SKRectI(0, 0, 190, 55), c => c.Alpha != 0));
            }
        }

        /// <summary>
        /// The third case joins two conditions with ';' and expects no drawing when one fails; the
        /// fourth expects a match although "member" differs from "Member" in case.
        /// </summary>
        [Theory]
        [InlineData("status=active", true)]
        [InlineData("status!=active", false)]
        [InlineData("status=active;kind=1019485619staff,active", false)]
        [InlineData("kind=1019485619staff,Member", true)]
        public void DrawCard_LeavesOutItemsWhoseDataConditionFails(string conditions, bool drawn)
        {
            var data = new Dictionary<string, string> { { "status", "active" }, { "kind", "member" }, { "photo", SolidPng(SKColors.Red) } };
            Item image = Image(true, 0, 0, 20, field: "photo");
            image.DataConditions = conditions;

            using (SKBitmap bitmap = SKBitmap.Decode(CardRenderer.DrawCard(data, new List<ICardRenderItem> { image }, id => null, true)))
            {
                // The 20×20 image sits at the origin, so (10,10) is red when drawn and transparent
                // otherwise.
                Assert.Equal(drawn ? SKColors.Red : SKColor.Empty, bitmap.GetPixel(10, 10));
            }
        }

        [Fact]
        public void DrawCard_LeavesOutItemsWhoseConditionFieldIsNull()
        {
            // A null value must fail both a plain and a token condition on that field.
            var data = new Dictionary<string, string> { { "status", null }, { "photo", SolidPng(SKColors.Red) } };
            Item listed = Image(true, 0, 0, 20, field: "photo");
            listed.DataConditions = "status=active";
            Item tokens = Image(true, 20, 0, 20, field: "photo");
            tokens.DataConditions = "status=1019485619active";

            using (SKBitmap bitmap = SKBitmap.Decode(CardRenderer.DrawCard(data, new List<ICardRenderItem> { listed, tokens }, id => null, true)))
            {
                Assert.Equal(SKColor.Empty, bitmap.GetPixel(10, 10));
                Assert.Equal(SKColor.Empty, bitmap.GetPixel(30, 10));
            }
            // Creating a token condition from a null value is expected to give null.
            Assert.Null(TokenMatchCondition.Create("status", null, true));
        }

        // The operators are the string table's keys: 1019485458 equal, 1019485466 greater, 1019485442 less.
        [Theory]
        [InlineData("1019485466", "2024-03-11", true)]
        [InlineData("1019485442", "2024-03-09", true)]
        [InlineData("1019485458", "2024-03-10 14:30", true)]
        [InlineData("1019485466", "March abcd", false)]
        public void DateCondition_ComparesTheFieldDayWithTheStoredDay(string condition, string field, bool expected)
        {
            // The stored day is 10 March 2024; a field with a time on the same day still counts as
            // equal, and text that is not a date gives false.
            var date = new DateCondition("expiry", new DateTime(2024, 3, 10), condition, true);

            Assert.Equal(expected, date.Evaluate(new Dictionary<string, string> { { "expiry", field } }));
        }

        [Fact]
        public void DrawCard_RoundsTheCornersAndDrawsBorders()
        {
            var data = new Dictionary<string, string> { { "photo", SolidPng(SKColors.Red) } };
            var items = new List<ICardRenderItem>
            {
                Image(true, 0, 0, 100, field: "photo"),
                new Item { RenderType = "border", IsFront = true, X = 40, Y = 40, Width = 20, Height = 20, Colour = "blue", FillColour = "255,255,0", Thickness = 4, DisplayOrder = 1 },
            };

            // CornerRadius 20 clips the corners, so (1,1) is transparent while (50,20) is still
            // inside the red image.
            using (SKBitmap bitmap = SKBitmap.Decode(CardRenderer.DrawCard(data, items, id => null, true, new RenderOptions { CornerRadius = 20 })))
            {
                Assert.Equal(0, bitmap.GetPixel(1, 1).Alpha);
                Assert.Equal(SKColors.Red, bitmap.GetPixel(50, 20));
                // The 4-pixel border spans 40..44, so (41,50) lies on the blue edge; DisplayOrder
                // 1 puts it above the image.
                Assert.Equal(SKColors.Blue, bitmap.GetPixel(41, 50));
                // The centre takes the fill "255,255,0", so both colour names and RGB triplets are
                // expected to parse.
                Assert.Equal(SKColors.Yellow, bitmap.GetPixel(50, 50));
            }
        }
    }
}
