/*
 * Describes one drawable item on a scheme's card face and implements ICardRenderItem, so instances
 * can be given to code that takes that interface. Each element has a GUID id, which LiteDB uses as
 * the _id. It records its scheme and card type, front or back and background flags, a render type
 * with an optional resource id, and a box given by X, Y, Width and Height in integers. It also
 * keeps font and alignment strings, a bound data field with conditions, literal data, colours,
 * transparency and a display order. Nullable members can tell "unset" apart from zero.
 */
using System;

using OBMETRO.CardRender.Interfaces;

using LiteDB;

namespace OBMETRO.SmartcardSDK.Services.Storage.Models
{
    class RenderElement : ICardRenderItem
    {
        /// <summary>
        /// Guid.Empty until it is assigned.
        /// </summary>
        private Guid _Id = Guid.Empty;
        private string _SchemeIdentifier = null;
        private string _CardSchemeTypeName = null;
        private string _Name = null;
        private bool _IsFront = false;
        private bool _IsBackground = false;
        private string _RenderType = null;
        /// <summary>
        /// Null when the element refers to no resource, which is different from Guid.Empty.
        /// </summary>
        private Guid? _RenderResourceId = null;
        /// <summary>
        /// X, Y, Width and Height all start at 0, so an element that is never sized has an empty
        /// box.
        /// </summary>
        private int _X = 0;
        private int _Y = 0;
        private int _Width = 0;
        private int _Height = 0;
        private string _Font = null;
        /// <summary>
        /// FontSize and Thickness are nullable, so "not given" stays different from an explicit 0.
        /// </summary>
        private int? _FontSize = null;
        private string _FontStyles = null;
        private string _VAlign = null;
        private string _HAlign = null;
        private string _DataField = null;
        /// <summary>
        /// The conditions are held as a raw string; nothing here parses them.
        /// </summary>
        private string _DataConditions = null;
        private string _Data = null;
        private string _Colour = null;
        private string _FillColour = null;
        /// <summary>
        /// An int that starts at 0, so elements that never set it share the same order value.
        /// </summary>
        private int _DisplayOrder = 0;
        private int? _Thickness = null;
        private string _Transparency = null;


        public RenderElement()
        {
        }

        /// <summary>
        /// Id is the document _id, so each element is stored under its own GUID.
        /// </summary>
        [BsonId]
        public Guid Id { get => _Id; set => _Id = value; }
        public string SchemeIdentifier { get => _SchemeIdentifier; set => _SchemeIdentifier = value; }
        public string CardSchemeTypeName { get => _CardSchemeTypeName; set => _CardSchemeTypeName = value; }
        public string Name { get => _Name; set => _Name = value; }
        public bool IsFront { get => _IsFront; set => _IsFront = value; }
        public bool IsBackground { get => _IsBackground; set => _IsBackground = value; }
        public string RenderType { get => _RenderType; set => _RenderType = value; }
        public Guid? RenderResourceId { get => _RenderResourceId; set => _RenderResourceId = value; }
        public int X { get => _X; set => _X = value; }
        public int Y { get => _Y; set => _Y = value; }
        public int Width { get => _Width; set => _Width = value; }
        public int Height { get => _Height; set => _Height = value; }
        public string Font { get => _Font; set => _Font = value; }
        public int? FontSize { get => _FontSize; set => _FontSize = value; }
        public string FontStyles { get => _FontStyles; set => _FontStyles = value; }
        public string VAlign { get => _VAlign; set => _VAlign = value; }
        public string HAlign { get => _HAlign; set => _HAlign = value; }
        public string DataField { get => _DataField; set => _DataField = value; }
        public string DataConditions { get => _DataConditions; set => _DataConditions = value; }
        public string Data { get => _Data; set => _Data = value; }
        public string Colour { get => _Colour; set => _Colour = value; }
        public string FillColour { get => _FillColour; set => _FillColour = value; }
        public int DisplayOrder { get => _DisplayOrder; set => _DisplayOrder = value; }
        public int? Thickness { get => _Thickness; set => _Thickness = value; }
        public string Transparency { get => _Transparency; set => _Transparency = value; }

    }

}
